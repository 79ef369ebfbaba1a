using System;
using System.Collections;

namespace Support {
	internal sealed class JarBuilder : ZipArchiveWriter {
		private byte[] extraData;
		private bool writeManifest;
		private FtpSession.ScratchHolder manifestHolder;

		private void InitExtraData() {
			extraData = new byte[4];
			extraData[0] =(byte)254;
			extraData[1] =(byte)202;
			extraData[2] =(byte)0;
			extraData[3] =(byte)0;
		}
		public JarBuilder(object target, object context):base(target, context) {
			manifestHolder = new FtpSession.ScratchHolder();
			manifestHolder.Payload = "" as string;
			InitExtraData();
			SetEncoding("UTF-8");
			if(target is TargetStream)
				Progress = (TargetStream)target;
		}

		private byte[] BuildDefaultManifest() {
			var text = "Manifest-Version: 1.0\n\n" as string;
			var bytes = BufferHelper.Ux(text);
			return bytes as byte[];
		}
		public string GetThreadUICulture() {
			var value = manifestHolder.Payload as IComparable;
			return (string)value;
		}

		public void SetComment(string comment) {
			if(State ==2) {
				FailWithCode(125, "Component is busy.");
			}
			manifestHolder.Payload = GetEntryName(comment) as string;
		}

		protected internal override void AddNewEntry() {
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(Entries, new ArchiveEntry(), 671, 'ʉ');
		}

		public override void Validate() {
			if(IsWindowsPlatform()) {
				FailWithCode(125, "Component is busy.");
			}
			var dirIndex = -1;
			var manifestIndex = -1;
			for(int i =0; i < Entries.l();i++) {
				var name = (((ArchiveEntry)Entries.l(i)).c()) as ICloneable;
				if(name.Equals("META-INF/")) {
					dirIndex = i;
				}else
				if(name.Equals("/META-INF/")) {
					dirIndex = i;
				}else
				if(name.Equals("META-INF/MANIFEST.MF")) {
					manifestIndex = i;
				}else
				if(name.Equals("/META-INF/MANIFEST.MF")) {
					manifestIndex = i;
				}
				if(manifestIndex !=-1 && dirIndex != -1)  {
					break;
				}
			}

			// don't duplicate MANIFEST.MF
			if(manifestIndex == -1) {
				Entries.Xf(0, new ArchiveEntry());
				((ArchiveEntry)Entries.l(0)).M("META-INF/MANIFEST.MF");
				((ArchiveEntry)Entries.l(0)).i(manifestHolder.Payload);
				((ArchiveEntry)Entries.l(0)).T(32);
				((ArchiveEntry)Entries.l(0)).w("");
				manifestIndex = 0;
			}

			if(dirIndex == -1) {
				Entries.Xf(0, new ArchiveEntry());
				((ArchiveEntry)Entries.l(0)).M("META-INF/");
				((ArchiveEntry)Entries.l(0)).i("");
				((ArchiveEntry)Entries.l(0)).T(16);
				((ArchiveEntry)Entries.l(0)).w("");
				manifestIndex++;
			}
			if(!manifestHolder.Payload.Equals("")) {
				((ArchiveEntry)Entries.l(manifestIndex)).i(manifestHolder.Payload);
			}

			Modified = true;
			writeManifest = ((ArchiveEntry)Entries.l(manifestIndex)).P().Equals("");
			base.Validate();
		}

		public override void Initialize() {
			base.Initialize();
			manifestHolder.Payload = "" as string;
			for(int i = 0;i < Entries.l();i++) {
				var name = (((ArchiveEntry)Entries.l(i)).c()) as String;
				if(name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) {
					manifestHolder.Payload = ((ArchiveEntry)Entries.l(i)).P() as string;
					break;
				}
			}
		}

		protected internal override void WriteEntry(int index, ArchiveOutput output) {
			var entryName =(((ArchiveEntry)Entries.l(index)).c()) as String;
			if(Modified == true) {
				if(entryName.Equals("META-INF/") == true) {
					NotifyPrompt(index, new bool[1]);
					Modified = false;
					var dirEntry = new ZipEntry("META-INF/");
					dirEntry.SetExtraData(extraData);
					dirEntry.SetCompressionMethod(8);
					dirEntry.SetLastModifiedNow();
					dirEntry.SetFlags(16);
					output.PutNextEntry(dirEntry);
					output.CloseEntry();
					NotifyPercent(index);
					return ;
				}
			}

			if(writeManifest == true) {
				if(entryName.Equals("META-INF/MANIFEST.MF") == true)
				{
					NotifyPrompt(index, new bool[1]);
					writeManifest = false;
					ZipEntry manifestEntry = new ZipEntry("META-INF/MANIFEST.MF");
					manifestEntry.SetCompressionMethod(8);
					manifestEntry.SetLastModifiedNow();
					output.PutNextEntry(manifestEntry);
					var manifestBytes = BuildDefaultManifest();
					output.Write(manifestBytes as byte[], 0, manifestBytes.Length);
					output.CloseEntry();
					NotifyPercent(index);
					return ;
				}
			}
			base.WriteEntry(index, output);
		}

		protected internal override void ProcessEntry(int index) {
			var entryName = (((ArchiveEntry)Entries.l(index)).c()) as IEquatable<String>;
			if((entryName.Equals("META-INF/MANIFEST.MF") ||entryName.Equals("/META-INF/MANIFEST.MF")) && !manifestHolder.Payload.Equals("") && IsAborted !=true) {
				try {
					ExtractFile(manifestHolder.Payload, manifestHolder.Payload, Engine.g(index), Engine.Y(index).GetLastModified(), index);
				} catch(System.IO.IOException ioError) {
					var error = ioError;
					FailWrapped(error);
				}
			}else {
				base.ProcessEntry(index);
			}
		}

		public override void Reset() {
			base.Reset();
			SetComment("");
			SetEncoding("UTF-8");
		}

		public void WriteBytes(byte[] b) {
			SetMemoryArchive(b);
		}
	}


}
