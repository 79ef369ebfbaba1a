/*
 * Formatter that turns an absolute file path into one relative to either the web application's
 * physical root or a base path given as the first argument, and describes itself through Info.
 */
using System;
using System.Web;

namespace MelmeTro.Core
{
	public class RelativePathFormatter : ExistingValueFormatter, IFormatterInfo
	{
		public string Info()
		{
			return String.Concat("<mirorel:info title='[rss:attr | ", FormatterUtil.GetName(this), "([path])]' desc='Make an absolute file path relative to the web application root.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><input name='path' desc='The path that will be used to get the relative path.'/><output desc='Relative URL path.'/></mirorel:info>");
		}

		public override string Format(string value, string[] args)
		{
			if ( !FormatterUtil.IsNullOrEmpty(value) )
			{
				if ( args.Length < 1 )
				{
					if ( HttpContext.Current == null )
					{
						throw new OpException(FormatterUtil.GetName(this), String.Concat("The formatter ", FormatterUtil.GetName(this), " can only be called from a web server containing a valid HTTP Context."));
					}

					string root = "";

					try
					{
						root = HttpContext.Current.Request.PhysicalApplicationPath;
					}
					catch ( Exception )
					{
						throw new OpException(FormatterUtil.GetName(this), String.Concat("The formatter ", FormatterUtil.GetName(this), " can only be called from a web server containing a valid HTTP Context."));
					}

					// The root is removed where it first occurs, then backslashes become slashes,
					// e.g. root C:\site\ and value C:\site\img\a.png give img/a.png.
					int index = value.IndexOf(root);

					if ( index > -1 )
					{
						value = value.Substring(0, index) + value.Substring(index + root.Length);
						value = value.Replace("\\", "/");
					}
					else
					{
						throw new OpException(FormatterUtil.GetName(this), "Path cannot be made relative to the web application root.");
					}
				}
				else
				{
					try
					{
						string path = new FileItem(value).GetAbsolutePath();
						string basePath = new FileItem(args[0]).GetAbsolutePath();

						// A path outside the base is returned unchanged, as originally passed
						// rather than in absolute form.
						if ( path.StartsWith(basePath) )
						{
							value = FormatterUtil.Replace(path, basePath, "");

							if ( value.StartsWith(FileItem.Separator) )
							{
								value = value.Substring(1);
							}
						}
					}
					catch ( Exception )
					{
						// Any failure in resolving or trimming the paths yields the same generic
						// message.
						throw new OpException(FormatterUtil.GetName(this), "Path cannot be made relative to the specific path.");
					}
				}
			}

			// A leading slash is dropped in every branch, so the result never starts with /.
			if ( value.StartsWith("/") )
			{
				value = value.Substring(1);
			}

			return value;
		}

		public RelativePathFormatter()
		{
		}
	}
}
