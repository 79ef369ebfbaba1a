using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// S3LinkFormatter retrieves the link required for S3.
	/// </summary>
	internal class S3LinkFormatter : ExtendedFormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[ rss:attr | s3link(sharedkey, accesskey, bucket, path) ]' desc='Retrieves the link required for S3.'>";
			info += "<ns prefix=Miscellaneous    name=http://www.scriptvendor.example/formatters/misc />";
			info += "<input name=sharedkey   desc='The shared key used to access Amazon.' required=true />";
			info += "<input name=accesskey   desc='The access key used to access Amazon.' required=true />";
			info += "<input name=bucket      desc='The bucket used to access Amazon.' required=true />";
			info += "<input name=path        desc='The path within the bucket for your Amazon account.' required=true />";
			info += "<output desc='The link required for S3.'/>";
			info += "</mirorel:info>";

			return info;
		}

		public override string Format(string value, string[] parameters) {

			// All four parameters are needed; the error carries the name "missingparameters"
			// rather than the type name.
			if (parameters.Length < 4) {
				throw new NamedException("missingparameters", "You must provide at least a sharedkey, accesskey, bucket, and path in order to retrieve a link");
			}

			string link = "s3://" + parameters[2] + ".s3.amazonaws.com/" + parameters[3] + "?SharedKey=" + parameters[0] + "&AccessKey=" + parameters[1];

			return link;
		}
	}
}
