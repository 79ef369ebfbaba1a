/*
 * Describes one formatter and its library; GetUsageText returns DisplayName when set, otherwise it
 * creates a FormatterType instance and calls its public Info method by reflection, which needs a
 * parameterless constructor.
 */
using System;

namespace Asn1Codec {
    internal struct FormatterDescriptor {
        public string Id;
        public string Formatter;
        public string Library;
        public int Mode;
        public Type FormatterType;
        public string DisplayName;

        public string GetUsageText() {
            string text;
            if (DisplayName == null) {
                object instance = Activator.CreateInstance(FormatterType);
                text = (string)FormatterType.GetMethod("Info").Invoke(instance, null);
            } else {
                text = DisplayName;
            }

            return text;
         }
    }
}
