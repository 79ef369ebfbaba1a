/*
 * Refers to a compiled script component by a name built from the script path and loads it on
 * demand. Load fetches the component from the context, and Configure gives its script a resolved
 * path and working directory. GetResult and Invoke need Load to have run, since target stays null
 * until then.
 */
namespace SqlFunctions
{
    using System;

    internal sealed class ScriptReference : Handler
    {
        private string componentName;
        private string scriptPath;
        private string baseDirectory;
        private Handler target = null;

        public ScriptReference(string scriptPath, string baseDirectory) : base()
        {
            this.scriptPath = scriptPath;
            this.baseDirectory = baseDirectory;
            // For example, the path "a/b.mirorel" gives ToNamespace("a/b.mirorel") + "." +
            // GetClassName("a/b.mirorel").
            this.componentName = CodeBuilderBase.ToNamespace(scriptPath) + "." + CodeBuilderBase.GetClassName(scriptPath);
        }
		
        public bool IsLoaded()
        {
            bool loaded = this.target != null;
            return loaded;
        }
		
        public void Load(RequestContext context)
        {
            this.target = context.GetComponent(this.componentName);
            ScriptReference.Configure(context, this.target, this.baseDirectory, this.scriptPath);
        }

        public ScriptElement GetResult()
        {
            ScriptElement script = this.target.pK();
            return script;
        }
		
        public void Invoke(RequestContext context)
        {
            this.target.pA(context);
        }

        public static void Configure(RequestContext context, Handler handler, string directory, string path)
        {
            try
            {
                // An exception while resolving leaves directory and path as they were passed in,
                // and both are still applied below.
                path = StringHelpers2.NormalizeSlashes(StringHelpers2.ResolveRelativePath(context, directory, path));
                // For example, "x/y/z.mirorel" gives directory "x/y", and "z.mirorel" gives "".
                int slash = path.LastIndexOf('/');
                // The slash must be past index 0, so "/z.mirorel" also gives an empty directory.
                if (slash > 0)
                {
                    directory = StringUtil.h(path, 0, slash);
                }
                else
                {
                    directory = "";
                }
            }
            catch (Exception)
            {
            }
			
            handler.pK().SetWorkingDirectory(directory);
            handler.pK().SetScriptPath(path);
        }
    }
}
