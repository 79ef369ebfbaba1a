/*
 * Runs one command-line operation: Main starts a worker thread that builds a MIRORELConsole over
 * the arguments and calls doMIRORELCommand. That method has doArgs split the arguments into a
 * target name and ordered name/value entries, then getInputs groups them into a table of value
 * lists. '@' settings pick the library and app directories, HTTP options and compile mode, and the
 * table goes to a MIRORELEngine writing to standard output. With no target or a help switch only
 * the usage text is printed; a failure goes to standard error and exits with code 1.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
namespace MelmeTro
{

  public class MIRORELConsole
  {
    private const string CON_NAME = "melmetro.exe";
    /// <summary>
    /// Ordered ParameterEntry items, filled by doArgs and read by getInputs, so doArgs must run
    /// first.
    /// </summary>
    private ArrayList argList = new ArrayList();
    /// <summary>
    /// First argument: the operation, script or URL to run, or a help switch; stays null when no
    /// arguments are given.
    /// </summary>
    private string filename;
    private string usage;
	private string[] args;
    private MIRORELConsole(String[] args)
    {
      this.args = args;
      usage = @"        MelmeTro Console Usage
        --------------------

 You can use the MelmeTro console to call MelmeTro operations. The first
 argument is the name of the operation followed by one or more named
 input parameters. Parameters to an operation are specified by providing
 an argument for the name (preceded by a '-' character) followed by
 the value. Please refer to the examples below.
 
 To get help for an operation, simply use --help as an argument to the
 operation.
 
 Example Usage -- Please see description below.
 -----------------------------------------------
(1) Get a remote RSS/ATOM feed. These are natural operations for MelmeTro.
    melmetro.exe  http://news.google.com/?output=rss

(2) Invoke an operation from the connector library with parameters.
    melmetro.exe  smtpSendEmail -from sender@mail.example -to recipient@mail.example

(3) Invoke a script with parameters.
    melmetro.exe  s3ListObjects.mirorel -bucket mybucket

(4) Get help for an operation in the connector library.
    melmetro.exe  smtpSendEmail --help

(5) Get help for a remote operation.
    melmetro.exe  http://service.example/myservice.mirorel --help

(6) Call an operation that takes multiple values for the same parameter.
    melmetro.exe  feedConcat -feed first.mirorel -feed second.mirorel

(7) Format the output of an operation as HTML. See special parameters.
    melmetro.exe  s3ListObjects.mirorel -bucket mybucket -@html

(8) Use a connector from a specific directory.
    melmetro.exe  amzSearch -title -@libdir ""C:\MyConnectors""

 
 
 Special Parameters
 ------------------
 Certain parameters are not treated as input to an operation, but are
 arguments for the MelmeTro console itself. They can be used to change the
 behavior of the MelmeTro console. All special parameters start with the
 '@' character and thus can be distinguished from operation parameters.
 
 @info   Same as --help. Can be used to get help for an operation.
 @html   Formats the output as a html page. Pipe to file as .html.
 @rss    Formats the output as RSS. Pipe to file as .xml.
 @atom   Formats the output as ATOM. Pipe to file as .xml.
 @json   Formats the output as JSON. Pipe to file as .json.
 @ctable Formats the console output in a tabular form.
 @csize  Size of a column in table format, defaults to 25 columns.
 
 Connector discovery and User Profile
 ------------------------------------

 MelmeTro Console ships with the MelmeTro Server and uses the connectors
 and profile settings of MelmeTro Server.

 For any questions or feedback please contact support@vendor.example
";
    }


	private void doMIRORELCommand() {
	    doArgs();
	    
		// No arguments leave filename null, which also shows usage; the second literal is a
		// backslash followed by '?'.
		if (filename == null || 
			(filename.Equals("--help") ||
			 filename.Equals("\\?") ||
			 filename.Equals("-h"))){
			printUsage();
		}
		else {
			try {
				Hashtable inputs = getInputs();

				String libdir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				String bd = null;
				// A -@libdir value on the command line wins over the @libdir app setting, and only
				// its first value is used. A null or empty result keeps the executable's own
				// folder.
				if (inputs.ContainsKey("@libdir")) {
					bd = ((List<string>) inputs["@libdir"])[0];
				}
				else {
					bd = System.Web.Configuration.WebConfigurationManager.AppSettings["@libdir"];
				}
				if (bd != null && bd.Length != 0)
					libdir = bd;

				String home = Directory.GetCurrentDirectory();

				String appdir = null;
				// A relative @appdir is joined to the current directory, e.g. current folder work
				// with -@appdir apps gives work\apps; an absolute value replaces it under
				// Path.Combine.
				if (inputs.ContainsKey("@appdir")) {
					appdir = ((List<string>) inputs["@appdir"])[0];
				} else {
					appdir = System.Web.Configuration.WebConfigurationManager.AppSettings["@appdir"];
				}
				if (appdir != null && appdir.Length > 0) {
					home = Path.Combine(home, appdir);
				}

				Stream specialStream = Console.OpenStandardOutput();

				HttpClientSettings http = new HttpClientSettings();
				http.url = "";

				MIRORELEngine engine = new MIRORELEngine(home, libdir);

				bool mirorelCakeConnectors = true;
				String out_val = 
					System.Web.Configuration.WebConfigurationManager.AppSettings["UsePlatformEncoding"];
				bool usePlatformEncoding;
				// Only an app setting that parses as true switches scripts and output to platform
				// encoding; a missing or unparsable value keeps the default.
				if (bool.TryParse(out_val, out usePlatformEncoding) && usePlatformEncoding)
				{
					mirorelCakeConnectors = false;
				}
				if (!mirorelCakeConnectors) {
					engine.SetPlatformEncodedScripts(true);
					engine.SetPlatformEncodedOutput(true);
				}
				engine.SetResponseStream(specialStream);
				engine.SetTemplateStream(specialStream);

				if (inputs.ContainsKey("@http-timeout"))
				{
					String httpto = (
						(List<string>)inputs["@http-timeout"])[0];
					// A non-numeric timeout makes int.Parse throw, which the catch below reports
					// before exiting.
					http.timeout = int.Parse(httpto);
				}

				if (inputs.ContainsKey("@x-http-method"))
				{
					http.method = (
						(List<string>)inputs["@x-http-method"])[0];
				}
				
				engine.SetHttpParams(http);
				
				// Set after parsing, so any user-supplied -@console value is replaced by the plain
				// string "console"; unlike the other entries it is not a list.
				inputs["@console"] = "console";
				engine.SetInput(inputs);

				// -@compile is a flag with no value; it compiles the target as UTF-8 with the
				// optional -@compile-lang value (empty by default) instead of calling it.
				if (inputs.ContainsKey("@compile") == true) {
					String
						lang = "";
					if (inputs.ContainsKey("@compile-lang") == true) {
						lang =	((List<string>) inputs["@compile-lang"])[0];
					}
					engine.Compile(filename, "utf-8", lang);
				}
                else { 

				  engine.Call(filename);

                }

				engine.Dispose();
			} catch (Exception e) {
				string msg = "";
				if (e is MIRORELException) {
					msg = "Error Code: " + 
						((MIRORELException) e).GetCode() + "\n";
					msg = msg + "Error Description: " + 
						((MIRORELException) e).GetMessage();
				} else {
				  msg = "Error: " + e.Message + "\n";
				}
				Console.Error.WriteLine(msg);
				// Exit code 1 signals failure to the calling shell. MIRORELException adds its code to
				// the message.
				Environment.Exit(1);
			} 
		}
    }

    /// <summary>
    /// Groups entries by key in argument order, so repeated names collect values, e.g. -feed a
    /// -feed b gives feed -&gt; [a, b]. The other keys map to a List&lt;string&gt;, which callers
    /// cast and index.
    /// </summary>
    private Hashtable getInputs()
    {
      Hashtable ans = new Hashtable();
	  int i = 0;

	  while (i < argList.Count)
	  {
		  ParameterEntry input = (ParameterEntry)argList[i];
		  // Help aliases keep no value and are recorded as the single key @infocon with an empty
		  // string. '--help' arrives here as '-help' because doArgs strips one dash.
		  if (input.Key.Equals("@info") ||
			  input.Key.Equals("@help") ||
			  input.Key.Equals("-help")) {
			  ans.Add("@infocon", "");
		  } else if (ans.ContainsKey(input.Key)) {
			  ((List<string>)ans[input.Key]).Add(input.Value);
		  } else {
			  List<string> item = new List<string>();
			  item.Add(input.Value);
			  ans.Add(input.Key, item);
		  }
		  
		  i++;
	  }

	  return ans;
	}

    private void doArgs()
    {
		int BODY_START = 1;
		int NO_BREAK = 2;
		int state = BODY_START;
		if (args == null || args.Length == 0)
		{
			return;
		}

		filename = args[0];
		for (int i = 1; i < args.Length; i++)
		{
			Object curr = ((Object)args[i]);
			if (state == BODY_START)
			{
				String name = ((String)curr);
				// Only one leading '-' is removed, and an argument without a dash is still taken
				// as a name.
				if (name.StartsWith("-"))
				{
					name = name.Substring(1);
				}
				ParameterEntry input = new ParameterEntry();
				input.Key = name;
				argList.Add(input);
				if (isNameMatch(name) == true)
				{
					// As long as we have names it goes on, until
					// we get values.
					state = BODY_START;
				}
				else
				{
					// If this is the last argument, the loop ends and the entry keeps its empty
					// Value.
					state = NO_BREAK;
				}
			}
			else
			{
				// We are trying to get values of a preceding name
				ParameterEntry input = ((ParameterEntry)argList[argList.Count - 1]);
				input.Value = ((String)curr);
				state = BODY_START;
			}
		}
    }

    private bool isNameMatch(String name)
    {
		if (name.StartsWith("@") == true) {
			return ((name.Equals("@format") || 
				name.Equals("@libdir") || 
				name.Equals("@appdir") ||
				name.Equals("@authtoken") ||
				name.Equals("@csize") ||
				name.Equals("@x-http-method") ||
				name.Equals("@http-timeout") ||
				name.Equals("@compile-lang")) == false);
		} else {
			return false;
		}
    }

    private void printUsage()
    {
      printUsageHeader();
      print("");
      print(usage);
    }

	private void printUsageHeader()
	{
		Assembly assembly = Assembly.GetExecutingAssembly();
		Object[] attributes = assembly.GetCustomAttributes(true);
		String company = "";
		String title = "";
		Object description = "";
		String product = "";
		String copyright = "";
		String version = "";
		
		for (int i = 0; i < attributes.Length; i++)
		{
			if (attributes[i].GetType().ToString().Equals("System.Reflection.AssemblyCompanyAttribute"))
			{
				company = ((AssemblyCompanyAttribute)attributes[i]).Company;
			}
			else if (attributes[i].GetType().ToString().Equals("System.Reflection.AssemblyTitleAttribute"))
			{
				title = ((AssemblyTitleAttribute)attributes[i]).Title;
			}
			else if (attributes[i].GetType().ToString().Equals("System.Reflection.AssemblyDescriptionAttribute"))
			{
				description = ((AssemblyDescriptionAttribute)attributes[i]).Description;
			}
			else if (attributes[i].GetType().ToString().Equals("System.Reflection.AssemblyProductAttribute"))
			{
				product = ((AssemblyProductAttribute)attributes[i]).Product;
			}
			else if (attributes[i].GetType().ToString().Equals("System.Reflection.AssemblyCopyrightAttribute"))
			{
				copyright = ((AssemblyCopyrightAttribute)attributes[i]).Copyright;
			}
		}

		version = assembly.GetName().Version.ToString();

		print("");
		print(title + " version " + version);
		print(copyright);
	}


    private void print(String output)
    {
      Console.WriteLine(output);
    }

    /// <summary>
    /// One parsed argument; Value starts empty so flags and trailing names still carry a string.
    /// </summary>
    internal sealed class ParameterEntry
    {
      public string Key = null;
      public string Value = "";
    }

    private static void doIt(object state)
    {
      MIRORELConsole console = new MIRORELConsole((string[])state);
      console.doMIRORELCommand();
    }

    /// <summary>
    /// Runs the command on a separate thread and blocks in Join until it finishes; Environment.Exit
    /// inside it ends the whole process.
    /// </summary>
    public static void Main(string[] args)
    {
	  Thread thread = new Thread(new ParameterizedThreadStart(doIt));
      thread.Start(args);
      thread.Join();
	}

}}
