/*
 * Builds a SOAP envelope as text: header and body entries are collected as name/value pairs and
 * envelope attributes in a table, then B() writes each one into q under a path key and returns q's
 * string. Q records an error once and always hands the fault actor to nx.
 */
namespace kwo170n {
    using System;
    using System.Collections;
    using System.CodeDom;
    using System.Xml.Serialization;

    internal partial class EwT : Ewp {

        /// <summary>
        /// Body element names, paired by index with the values stored in envelope.K.
        /// </summary>
        private p bodyNames;
        private p headerValues;
        private Rpv.t envelope;
        public EwT(IOperationContext owner) : base(owner) {
            this.envelope = new Rpv.t();
            this.fbw = new p();
            this.bodyNames = new p();
            this.headerValues = new p();
            ArrayList bodyValues = new p();
            this.envelope.K = (object) bodyValues as p;
            Hashtable attributes = new nk();
            this.envelope.H = (object) attributes as nk;
            this.q = new EQF();
        }
        public void T() {
            this.envelope.H.R("xmlns:soap", "http://schemas.xmlsoap.org/soap/envelope/");
        }
    
        /// <summary>
        /// Calls T() first so the soap namespace attribute is always written along with any
        /// attributes set through T(key, value).
        /// </summary>
        public string B() {
            this.T();
            //header items
            object attributeKeys = this.envelope.H.k();
            while(((a)attributeKeys).l()) {
                string key = (string)((a)attributeKeys).A();
                this.q.f("soap:Envelope@" + key, (string)this.envelope.H.K(key));
            }
            //header elements
            for (int index = 0; index < this.fbw.R(); index++)
            {
                // Header name i is paired with headerValues i, so both lists must be filled
                // together, as B(name, value) does.
                this.q.f("soap:Envelope/soap:Header/" + (string)this.fbw.c(index), (string)this.headerValues.c(index));
            }
            
            //body items
            for (int index = 0; index < this.bodyNames.R(); index++)
            {
                // Body values come from envelope.K, which L(name, value) fills alongside
                // bodyNames.
                this.q.f("soap:Envelope/soap:Body/" + (string)this.bodyNames.c(index), (string)this.envelope.K.c(index));
            }
            return this.q.ToString();
        }
        public void T(string key, string value) {
            this.envelope.H.R(key, value);
        }
   
        public void B(string name, string value) {
            ListAddProxy.R<object, ArrayList>(this.fbw, name, 956, 991);
            this.headerValues.Add(value);
        }
        public void L(string name, string value) {
            ListAddProxy.R<object, ArrayList>(this.bodyNames, name, 637, 542);
            this.envelope.K.Add(value);
        }
        public void T(string methodName, nk headers, string soapEnvelope, bool inputMessage) {
            // An empty envelope path falls back to "/Envelope" before S is called.
            if (StringTools.jd(soapEnvelope)) {
                soapEnvelope = "/Envelope";
            }
            S(methodName, headers, soapEnvelope, inputMessage);
        }
        public void Q(string FaultActor) {
            // The first recorded error is kept; later calls leave it unchanged.
            if (this.recordedError != null) {
                return;
            }
            try {
                if (FRH.f<string, string>(Http2ConnectionState.T<string>(nXk.Y<object>(this.faz, 654, '˃'), 55, '\u0010'), "/soap:fault/", 831, '͠')) {
                    this.recordedError = new Asn1Codec.LocalizedException ("SOAP Fault: " + FaultActor);
                }
            }
            catch (System.Exception error) {
                // An exception thrown by the fault check is kept as the recorded error instead of
                // propagating.
                this.recordedError = error;
            }
            nx(FaultActor);
        }
    }
}
