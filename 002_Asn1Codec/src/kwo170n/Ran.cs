using System;
using System.IO;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;

namespace kwo170n
{
    internal sealed class Ran
    {
        public const byte w = 7;

        public const byte F = 2;

        public void f(RYQ parser, string path)
        {
            StreamWrapperBase stream = null;
            try
            {
                try
                {
                    stream = (StreamWrapperBase)RMM.J(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                    WriteHeader(stream);
                    WriteElement(stream, (RaF)(object)parser.currentDomNode);
                }
                catch (Exception ex)
                {
                    throw new CodedException(ex);
                }
            }
            finally
            {
                if (stream != null)
                {
                    try
                    {
                        stream.bF();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        public void P(RYQ parser, StreamWrapperBase stream)
        {
        }

        private void WriteHeader(StreamWrapperBase stream)
        {
            byte[] header = new byte[] { w, F };
            stream.ck(header, 0, header.Length);
        }

        private void WriteElement(StreamWrapperBase stream, RaF element)
        {
            WriteString(stream, element.J());
            WriteString(stream, element.v());
            WriteString(stream, nXk.Y<object>(element.j, 703, '˲'));
            WriteInt(stream, element.p.v());
            for (int index = 0; index < element.p.v(); index++)
            {
                WriteAttribute(stream, (Rak)element.p.r(index));
            }
            WriteInt(stream, element.FF());
            RaF child = element.m() as RaF;
            while (child != null)
            {
                WriteElement(stream, child);
                child = child.S() as RaF;
            }
        }

        private void WriteAttribute(StreamWrapperBase stream, Rak attribute)
        {
            string prefix = attribute.X();
            if (prefix != null && aR.h<string>(prefix, 'Ϥ', '\u0381') > 0)
            {
                WriteString(stream, StringConcatProxy.K<object, object, object>(prefix, ':', attribute.y(), 'ʛ', 715));
            }
            else
            {
                WriteString(stream, attribute.y());
            }
            WriteString(stream, attribute.D());
            WriteString(stream, attribute.C());
        }

        private void WriteString(StreamWrapperBase stream, string text)
        {
            if (text == null || aR.h<string>(text, 'ϭ', 'Έ') == 0)
            {
                WriteInt(stream, 0);
            }
            else
            {
                WriteInt(stream, aR.h<string>(text, 'Ɯ', 'ǹ'));
                byte[] bytes = (byte[])TextByteUtil.HP(text);
                stream.ck(bytes, 0, bytes.Length);
            }
        }

        private void WriteInt(StreamWrapperBase stream, int value)
        {
            byte[] bytes = (byte[])TextByteUtil.cg(value);
            stream.ck(bytes, 0, bytes.Length);
        }
    }
}
