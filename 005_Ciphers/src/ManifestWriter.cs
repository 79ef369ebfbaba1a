/*
 * Extends a ZIP archive component so that written archives carry a META-INF/ directory and a
 * META-INF/MANIFEST.MF entry, and so that a manifest text held in the component can be written out
 * in place of the manifest on extraction. Reset finds both entries or inserts the missing ones at
 * the front of Entries, pushes manifestText into the manifest entry and arms two flags.
 * CompressEntry consumes those flags: it writes the directory with custom extra data once, and
 * writes a stock manifest when the manifest entry's value is empty. PrepareExtraction reads the
 * archive's manifest into manifestText, which ExtractEntry then writes for the manifest entry. The
 * flags are set only in Reset, so these compression cases apply only after a Reset call.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Text;
using MelmeTro;
using FeedContext = Asn1Codec.RequestContext;

namespace Ciphers
{
        internal sealed class ManifestWriter : ZipArchive
        {
               /// <summary>
               /// Four fixed bytes filled by InitializeExtraData and attached as extra data to the
               /// META-INF/ directory record that CompressEntry writes.
               /// </summary>
               private byte[] directoryExtraData;
               /// <summary>
               /// Set by Reset and cleared after the first META-INF/ entry is compressed, so the
               /// custom directory record is written at most once per Reset.
               /// </summary>
               private bool pendingMetaDirectory;

               /// <summary>
               /// Called first in the constructor, so directoryExtraData is filled before any entry
               /// can be compressed.
               /// </summary>
               private void InitializeExtraData()
               {
                   directoryExtraData = new byte[4];
                   directoryExtraData[0] = 254;
                   directoryExtraData[1] = 202;
                   directoryExtraData[2] = 0;
                   directoryExtraData[3] = 0;
               }

               /// <summary>
               /// Set by SetManifestText and replaced from the archive by PrepareExtraction. An
               /// empty value leaves the existing manifest entry's data alone in Reset and turns
               /// off the special case in ExtractEntry.
               /// </summary>
               private string manifestText = "";
               /// <summary>
               /// Its h flag is set in Reset and cleared in CompressEntry, and decides whether the
               /// stock manifest is written in place of the entry's own data.
               /// </summary>
               private ListAccess.fs.HeaderState headerState = new ListAccess.fs.HeaderState();

               public ManifestWriter(object ag, object ai) : base(ag, ai)
               {
                   InitializeExtraData();
                   ((ComponentBase2)this).Q("UTF-8");
                   // Only an ArchiveSource argument is kept in bib; any other type leaves bib
                   // unchanged here.
                   ArchiveSource source = ag as ArchiveSource;
                   if(source != null)
                   {
                       bib = source;
                   }
               }

               private byte[] GetDefaultManifest()
               {
                   // Stock manifest bytes: just a version line and the blank line that ends the
                   // main section.
                   return EncodingUtilities.EncodeUtf8("Manifest-Version: 1.0\n\n");
               }

               public string GetCompressionMethod()
               {
                   // Returns the held manifest text.
                   return manifestText.Clone() as string;
               }

               public void SetManifestText(string ag)
               {
                   // Rejects the change with error 125 while the base m value is 2.
                   if(((ComponentBase2)this).m == 2)
                   {
                       ThrowError(125, "Component is busy.");
                   }
                   // The stored text is what base.b returns for ag, not ag itself.
                   manifestText = base.b(ag);
               }

               protected internal override void AddEntry()
               {
                   // Each added entry is a fresh ReaderService appended to Entries.
                   FinallyElement.AppendItem<object, ArrayList>(Entries, new ReaderService(), 360, 'ĭ');
               }

               public override void Reset()
               {
                   if(((ComponentBase2)this).IsBusy())
                   {
                       ThrowError(125, "Component is busy.");
                   }
                   // num holds the index of the directory entry and num2 that of the manifest,
                   // with -1 meaning not found yet; the loop stops as soon as both are known.
                   int num = -1;
                   int num2 = -1;
                   for(int i = 0;i < Entries.Count && (num == -1 || num2 == -1);i++)
                   {
                       ReaderService entry = (ReaderService)Entries[i];
                       if(ObjectStack.AreStringsEqual<string, string>(OtherPrimeInfoList.FormatText<string>(entry.GetGroupName(), 0, 101), "META-INF/", 293, 347))
                       {
                           num = i;
                           continue;
                       }
                       if(ObjectStack.AreStringsEqual<string, string>(OtherPrimeInfoList.FormatText<string>(entry.GetGroupName(), 98, 7), "/META-INF/", 569, 583))
                       {
                           num = i;
                           continue;
                       }
                       if(ObjectStack.AreStringsEqual<string, string>(OtherPrimeInfoList.FormatText<string>(entry.GetGroupName(), 373, 272), "META-INF/MANIFEST.MF", 520, 630) || ObjectStack.AreStringsEqual<string, string>(OtherPrimeInfoList.FormatText<string>(entry.GetGroupName(), 867, 774), "/META-INF/MANIFEST.MF", 48, 78))
                       {
                           num2 = i;
                       }
                   }
                   // If no manifest was found, a new manifest entry is put at index 0 with
                   // manifestText.
                   if(num2 == -1)
                   {
                       Entries.Insert(0, new ReaderService());
                       ((ReaderService)Entries[0]).SetGroupName("META-INF/MANIFEST.MF");
                       ((ReaderService)Entries[0]).F(manifestText);
                       ((ReaderService)Entries[0]).t(32);
                       ((ReaderService)Entries[0]).p("");
                       num2 = 0;
                   }
                   // A missing directory is also inserted at index 0, ahead of the manifest, which
                   // moves the manifest up one. For example, a manifest at 0 ends up at 1, and
                   // num2++ keeps the index in step. num is not updated because it is not read
                   // again.
                   if(num == -1)
                   {
                       Entries.Insert(0, new ReaderService());
                       ((ReaderService)Entries[0]).SetGroupName("META-INF/");
                       ((ReaderService)Entries[0]).F("");
                       ((ReaderService)Entries[0]).t(16);
                       ((ReaderService)Entries[0]).p("");
                       num2++;
                   }
                   // A non-empty manifestText overrides whatever the existing manifest entry held;
                   // an empty one leaves it unchanged.
                   if(!ObjectStack.AreStringsEqual<string, string>(manifestText, "", 994, 924))
                   {
                       ((ReaderService)Entries[num2]).F(manifestText);
                   }
                   pendingMetaDirectory = true;
                   // h is true when the manifest entry's Z() value is empty, which tells
                   // CompressEntry to write the stock manifest instead.
                   headerState.h = ((ReaderService)Entries[num2]).Z().Equals("");
                   base.Reset();
               }

               public override void PrepareExtraction()
               {
                   // The base runs first, then manifestText is cleared so that text from an
                   // earlier archive does not carry over.
                   base.PrepareExtraction();
                   manifestText = "";
                   for(int i = 0;i < Entries.Count;i++)
                   {
                       string name = OtherPrimeInfoList.FormatText<string>(((ReaderService)Entries[i]).GetGroupName(), 262, 355);
                       // Only the first name matching either form is used; if none matches,
                       // manifestText stays empty.
                       if(ObjectStack.AreStringsEqual<string, string>(name, "META-INF/MANIFEST.MF", 416, 478) || ObjectStack.AreStringsEqual<string, string>(name, "/META-INF/MANIFEST.MF", 632, 518))
                       {
                           manifestText = ((ReaderService)Entries[i]).Z();
                           break;
                       }
                   }
               }

               protected internal override void CompressEntry(int ag, ISession ai)
               {
                   string text = OtherPrimeInfoList.FormatText<string>(((ReaderService)Entries[ag]).GetGroupName(), 831, 858);
                   // Only the exact name META-INF/ (no leading slash) gets the custom directory
                   // record, and only while pendingMetaDirectory is set.
                   if(pendingMetaDirectory && ObjectStack.AreStringsEqual<string, string>(text, "META-INF/", 833, 831))
                   {
                       ((ComponentBase2)this).RequestChoice(ag, (new bool[1]));
                       // Cleared before writing so that a later entry with the same name falls
                       // through to the base.
                       pendingMetaDirectory = false;
                       ZipEntryMetadata lIVar = new ZipEntryMetadata("META-INF/");
                       lIVar.SetExtraData(directoryExtraData);
                       lIVar.SetCompressionMethod(8);
                       lIVar.SetLastModifiedNow();
                       lIVar.SetInternalFlags(16);
                       ai.SetHandler(lIVar);
                       // No data is written for the directory. The stream is reset right after the
                       // header is set, then progress is reported for this index.
                       ai.Reset();
                       NotifyStep(ag);
                   }
                   else if(headerState.h && ObjectStack.AreStringsEqual<string, string>(text, "META-INF/MANIFEST.MF", 770, 892))
                   {
                       ((ComponentBase2)this).RequestChoice(ag, (new bool[1]));
                       headerState.h = false;
                       ZipEntryMetadata lIVar2 = new ZipEntryMetadata("META-INF/MANIFEST.MF");
                       lIVar2.SetCompressionMethod(8);
                       lIVar2.SetLastModifiedNow();
                       ai.SetHandler(lIVar2);
                       // The stock bytes are written instead of the entry's own data, then the
                       // stream is reset and progress is reported.
                       byte[] array = GetDefaultManifest();
                       ai.WriteRange(array, 0, array.Length);
                       ai.Reset();
                       NotifyStep(ag);
                   }
                   else
                   {
                       // All other entries, and these two names once their flags are cleared, use
                       // the base compression.
                       base.CompressEntry(ag, ai);
                   }
               }

               protected internal override void ExtractEntry(int ag)
               {
                   string text = OtherPrimeInfoList.FormatText<string>(((ReaderService)Entries[ag]).GetGroupName(), 871, 770);
                   // The base handles the entry unless three things hold: its name is the manifest
                   // in either form, manifestText is non-empty, and bht is false.
                   if(!ObjectStack.AreStringsEqual<string, string>(text, "META-INF/MANIFEST.MF", 587, 565) && !ObjectStack.AreStringsEqual<string, string>(text, "/META-INF/MANIFEST.MF", 685, 723) || ObjectStack.AreStringsEqual<string, string>(manifestText, "", 30, 96) || bht)
                   {
                       base.ExtractEntry(ag);
                       return;
                   }
                   try
                   {
                       // The held manifestText is written as the file for this entry, with the
                       // entry's modification ticks. An IOException goes to HandleException; other
                       // exceptions propagate.
                       WriteFile(manifestText, manifestText, archiveWriter.TI(ag), archiveWriter.V(ag).GetLastModifiedTicks(), ag);
                   }
                   catch(IOException ex)
                   {
                       HandleException(ex);
                   }
               }

               public override void ResetState()
               {
                   // Clearing goes through SetManifestText, so it is subject to the same busy
                   // check and base.b call. Q("UTF-8") is then repeated as in the constructor.
                   base.ResetState();
                   SetManifestText("");
                   ((ComponentBase2)this).Q("UTF-8");
               }

               public void WriteBytes(byte[] ag)
               {
                   // Hands the bytes straight to LoadFromMemory.
                   LoadFromMemory(ag);
               }

               internal static void InsertAt<T0, T1>(T0 ag, int ai, T1 am, char an, short ao) where T0 : ArrayList
               {
                   // Inserts only when an XOR ao equals 99, for example an 'c' (99) with ao 0;
                   // otherwise the list is left unchanged.
                   if(((an ^ ao) - 99) == 0)
                   {
                       ag.Insert(ai, am);
                   }
               }

               /// <summary>
               /// Holds a text encoding and a flag; it has no methods.
               /// </summary>
               internal sealed class WriterOptions
               {
                   internal Encoding TextEncoding;
                   internal bool Flagged;
               }

               /// <summary>
               /// Pairs a target FeedContext, an alias for Asn1Codec.RequestContext, with a
               /// CacheEntryWriter named Signer.
               /// </summary>
               internal sealed class WriterContext
               {
                   internal FeedContext TargetStream;
                   internal CacheEntryWriter Signer;
               }
        }
}
