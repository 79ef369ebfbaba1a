namespace Asn1Codec
{
    using System;

    public class FormatSettings
    {
        public const int ModeExtended = 2;
        public const int ModeNone = 0;
        private string name = null;
        
        private System.Type targetType = null;
        
        internal sealed class LocaleData
        {
            internal LocaleData()
            {
            }
            internal string Name;
            internal string Key;
            internal byte[] Payload;
        }
        
        private SoapInputParser.CultureCache cultureCache = new SoapInputParser.CultureCache();
        public string GetName()
        {
            return this.name;
        }
        
        public void SetName(string value)
        {
            this.name = value;
        }
        
        public System.Type GetTargetType()
        {
            return this.targetType;
        }
        
        public void SetTargetType(System.Type value)
        {
            this.targetType = value;
        }
        
        /// <summary>
        /// Falls back to the current culture from ReflectionResolver when no culture has been set.
        /// </summary>
        public System.Globalization.CultureInfo GetCulture()
        {
            return this.culture != null ? this.culture : ReflectionResolver.GetCurrentCulture() as System.Globalization.CultureInfo;
        }
        
        public void SetCulture(System.Globalization.CultureInfo value)
        {
            this.culture = value;
        }
        
        private System.Globalization.CultureInfo culture;
        /// <summary>
        /// This is separate from GetCulture: it is held in cultureCache and falls back to
        /// RsaEncryptedKey.GetDefaultFormatProvider.
        /// </summary>
        public System.Globalization.CultureInfo GetFormatProvider()
        {
            return this.cultureCache.Culture != null ? this.cultureCache.Culture : RsaEncryptedKey.GetDefaultFormatProvider() as System.Globalization.CultureInfo;
        }
        
        public void SetFormatProvider(System.Globalization.CultureInfo value)
        {
            this.cultureCache.Culture = value;
        }
    }
}
