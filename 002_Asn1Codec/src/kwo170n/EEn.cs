namespace kwo170n {
    using System.Security.Policy;

    /// <summary>
    /// SYSDATETIME only adds help text; the value itself comes from CurrentTimestampTemplateFunction.
    /// </summary>
    public class EEn : CurrentTimestampTemplateFunction, iw {
        public override string Iq() {
            return @"<mirorel:info title='SYSDATETIME()' desc='Returns the current time stamp as a datetime value of the database system. It is equal to GETDATE and CURRENT_TIMESTAMP.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='Returns the current time stamp of the database system.' xs:type='datetime'/></mirorel:info>";
        }
    }
}
