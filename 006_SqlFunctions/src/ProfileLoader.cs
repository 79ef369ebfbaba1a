using System;

namespace SqlFunctions
{

/**
 * <p>This class is responsible for accessing global profile settings.</p>
 */
internal sealed class ProfileLoader
{
    /// <summary>
    /// Stays null when none is given, and then LoadProfile returns an empty map.
    /// </summary>
    private String profilePath = null;

    public ProfileLoader(String profilePath)
    {
        if (profilePath != (String)null) {
            this.profilePath = profilePath;
        }
    }

    /**
    * <p>Gets a map of all of the global profile settings.</p>
    *
    * @return the settings, keyed by lowercase name.
    */
    public ExtraInfoMap LoadProfile()
    {
        // Reloads the file on every call; nothing is cached between calls.
        ExtraInfoMap hash = null;
        FileInputReader reader = null;

        try
        {
            if (hash == (ExtraInfoMap)null) {
                hash = new ExtraInfoMap();
                if (!Utilities.IsNullOrEmpty(profilePath) && new FileHandle(profilePath).IsPresent()) {
                    MarkupReader tpp = new MarkupReader(this, this);
                    tpp.SetNamespaceAware(true);

                    reader = new FileInputReader(profilePath);

                    // read the profile file.
                    ByteBuffer ba = new ByteBuffer();
                    // Reads the file in 4 KB blocks into memory and then decodes it all at once.
                    byte[] buf = new byte[4096];
                    int read = 0;
                    while ((read = reader.Read(buf)) > 0) {
                        ba.Write(buf,0,read);
                    }
                    String text = ByteConverter.ToText(ba.ToArray());
                    tpp.ParseString(text);

                    tpp.ValidateXPath("/MelmeTroGlobalProfile/");
                    // XPath indices start at 1; the selection is moved back to the root after each
                    // child so that CurrentNode counts the root's children.
                    for (int i = 1; i <= tpp.CurrentNode.GetChildCount(); i++) {
                        tpp.ValidateXPath("/MelmeTroGlobalProfile/[" + i + "]");
                        String name = tpp.GetCurrentName();
                        String value = tpp.GetCurrentValue();
                        // Names are lowercased, so later duplicate names overwrite earlier ones.
                        hash.Put(name.ToLower(),value);
                        tpp.ValidateXPath("/MelmeTroGlobalProfile/");
                    }
                }
            }
        }
        catch(Exception) {
        }
        finally {
            if (reader != null) {
                try {
                        reader.Close();
                    }
                catch (Exception) {
                }
            }
        }
        return hash;
    }

    /**
    * <p>Gets a specific value for a global profile setting.</p>
    *
    * @param setting is a global profile setting.
    * @return the value of the setting as a string, null if
    * the setting is not found.
    */
    public String GetSetting(String setting)
    {
        ExtraInfoMap p = this.LoadProfile();
        // Matching is case-insensitive because keys were stored in lowercase; a null setting
        // throws.
        String enumValue = (String)p.Get(setting.ToLower());

        return enumValue;
    }

    public static String RegistryPath = "Software\\MelmeTro\\Profile";
    public static String ConfigFileName = "MelmeTro.config";
}
}
