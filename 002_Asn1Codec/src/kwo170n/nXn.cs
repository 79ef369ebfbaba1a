/*
 * Holds the table that maps each function name to the nvO object that evaluates it. E builds the
 * table on its first call, while the static field is null, adding one entry per name in a fixed
 * order. Every later call returns that same table. A new function needs an entry here under its
 * name. For the classes in this document, the key matches the name each one passes to its base
 * constructor, such as DATEPART for nOX.
 */
using System;
using System.Runtime.InteropServices;

namespace kwo170n
{
    public class nXn
    {
        /// <summary>
        /// Null until E first runs; after that, E returns this same object.
        /// </summary>
        private static nn<string, nvO> functions;
        
        /// <summary>
        /// Callers get the shared table itself, not a copy, so every later caller sees any change
        /// made to it.
        /// </summary>
        public static nn<string, nvO> E()
        {
            object registry;
            // Only a call made while functions is null fills the table. Each object below is
            // created here once and then reused for every lookup of its name.
            if ((functions == null))
            {
                functions = new nn<string, nvO>();
                // All keys are uppercase. The order of these calls sets only insertion order, and
                // related names are not kept together: date names appear around DATEPART and again
                // near GETDATE.
                functions.t("ABS", new nBZ());
                functions.t("EXPR", new nXd());
                functions.t("SUBSTRING", new nCB());
                functions.t("JSON_EXTRACT", new nXZ());
                functions.t("JSON_AVG", new nXM());
                functions.t("JSON_COUNT", new nXC());
                functions.t("JSON_MAX", new nMk());
                functions.t("JSON_MIN", new nMn());
                functions.t("JSON_SUM", new nME());
                functions.t("CONCAT", new nOH());
                functions.t("UPPER", new nik());
                functions.t("ASCII", new nOn());
                functions.t("CHAR", new nOS());
                functions.t("CHARINDEX", new nOv());
                functions.t("INDEXOF", new nXB());
                functions.t("CONTAINS", new nOp());
                functions.t("LEN", new nMS());
                functions.t("LTRIM", new nMT());
                functions.t("NCHAR", new nMa());
                functions.t("SOUNDEX", new nCH());
                functions.t("SPACE", new nCp());
                functions.t("TRIM", new nCu());
                functions.t("RTRIM", new nCg());
                functions.t("UNICODE", new nCZ());
                functions.t("PATINDEX", new nMO());
                functions.t("STR", new nCY());
                functions.t("QUOTENAME", new nMi());
                functions.t("STUFF", new nCQ());
                functions.t("REPLACE", new nCk());
                functions.t("FORMAT", new nXp());
                functions.t("REPLICATE", new nCn());
                functions.t("LEFT", new nMd());
                functions.t("REVERSE", new nCE());
                functions.t("RIGHT", new nCR());
                functions.t("LOWER", new nMp());
                functions.t("STARTSWITH", new nCw());
                functions.t("ENDSWITH", new nXR());
                functions.t("XML_EXTRACT", new niR());
                functions.t("ISNULL", new nXX());
                functions.t("TOSTRING", new nCi());
                // This run holds date and time names, including those served by nOM, nOX, nXF and
                // nOC.
                functions.t("CURRENT_TIMESTAMP", new nOY());
                functions.t("DATEFROMPARTS", new nOB());
                functions.t("DATENAME", new nOO());
                functions.t("DATEPART", new nOX());
                functions.t("DATETIME2FROMPARTS", new nOM());
                functions.t("EOMONTH", new nXF());
                functions.t("SMALLDATETIMEFROMPARTS", new nCL());
                functions.t("ISDATE", new nXO());
                functions.t("SYSUTCDATETIME", new nCX());
                functions.t("DATETIMEFROMPARTS", new nOC());
                functions.t("SYSUTCDATETIME", new nCX());
                functions.t("TIMEFROMPARTS", new nCC());
                functions.t("YEAR", new niF());
                functions.t("MONTH", new nMY());
                // DAY gets its own nOi, separate from the nOi that nOu creates for DAYOFMONTH, yet
                // both give the same result for the same arguments.
                functions.t("DAY", new nOi());
                functions.t("DATEDIFF", new nOQ());
                functions.t("DATEADD", new nOa());
                functions.t("FROM_UNIXTIME", new nXT());
                functions.t("ACOS", new nOk());
                functions.t("ASIN", new nOE());
                functions.t("ATAN", new nOR());
                functions.t("ATN2", new nOg());
                functions.t("CEILING", new nOd());
                functions.t("COS", new nOT());
                functions.t("COT", new nOj());
                // DEGREES is served by nXE, which multiplies its one argument by 180 / π.
                functions.t("DEGREES", new nXE());
                functions.t("EXP", new nXg());
                functions.t("FLOOR", new nXH());
                functions.t("LOG", new nML());
                functions.t("LOG10", new nMH());
                functions.t("PI", new nMX());
                functions.t("POWER", new nMM());
                functions.t("RADIANS", new nMu());
                functions.t("RAND", new nMZ());
                functions.t("ROUND", new nCF());
                functions.t("SIGN", new nCS());
                functions.t("SIN", new nCv());
                functions.t("SQRT", new nCT());
                functions.t("SQUARE", new nCj());
                functions.t("TAN", new nCM());
                functions.t("CURRENT_DATE", new nOw());
                functions.t("GETDATE", new nXw());
                functions.t("GETUTCDATE", new nXY());
                functions.t("SYSDATETIME", new nCO());
                functions.t("STRTODATE", new nCa());
                functions.t("HEX", new nXa());
                functions.t("FDQUARTER", new nXv());
                functions.t("LDQUARTER", new nMF());
                functions.t("FDMONTH", new nXS());
                functions.t("LDMONTH", new nMR());
                functions.t("FDWEEK", new nXL());
                functions.t("LDWEEK", new nMg());
                functions.t("NEGATE", new nMQ());
                functions.t("QUARTER", new nMC());
                functions.t("MOD", new nMw());
                functions.t("WEEK", new niE());
                functions.t("HOUR", new nXQ());
                functions.t("MINUTE", new nMj());
                functions.t("SECOND", new nCd());
                // DAYOFWEEK, DAYOFMONTH and DAYOFYEAR are registered here, apart from the earlier
                // date names.
                functions.t("DAYOFWEEK", new nOZ());
                functions.t("DAYOFMONTH", new nOu());
                functions.t("DAYOFYEAR", new nXk());
                functions.t("LOCATE", new nMv());
                functions.t("ATAN2", new nOF());
                functions.t("CHAR_LENGTH", new nOL());
                functions.t("OCTET_LENGTH", new nMB());
            }
            // Because functions already has this type and is set by now, the as cast returns the
            // same table.
            registry = functions;
            return (registry as nn<string, nvO>);
        }

        /// <summary>
        /// LayoutKind.Auto lets the runtime arrange these eleven fields as it chooses, so nothing
        /// should depend on their memory layout or pass this struct to native code.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        internal struct Entry
        {
            internal EwC Writer;
            internal EYO Item;
            internal byte[] Buffer;
            internal byte[] Input;
            internal nk Table;
            internal string Name;
            internal bool Flag;
            internal string Text;
            internal byte[] Data;
            internal T<EHM> Items;
            internal long Offset;
        }
    }
}
