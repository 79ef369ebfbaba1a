/*
 * Reads one file, or a series of numbered part files named by a "?" run in the template, as one
 * continuous byte stream. OpenObject builds each part name from the template and
 * CurrentFilenameIndex the same way the writer does, and it sets SwitchOnError when the name is
 * numbered. Read and Available call OpenObject again whenever the current part reports nothing
 * available, so reads cross part boundaries. The series ends when the next part cannot be opened:
 * the stream is cleared and switching stops, after which Read gives -1 and Available gives 0.
 */
using System;
using System.IO;

using MelmeTro;
using WelviVel.DataSetLib;

namespace WelviVel.DataSetLib.Openers
{
    internal sealed class ObjectReader : StreamBase
    {
        public ObjectReader(string cn)
        {
            Stream_Structure1=null;
            this.Filename="";
            this.SwitchOnError=false;
            this.CurrentFilenameIndex=0;
            // Filename keeps the template so every switch can rebuild the next part name from it.
            this.Filename = cn;
            OpenObject(this.Filename);
        }
        
        /// <summary>
        /// Closes the current part and opens the next; only numbered names move
        /// CurrentFilenameIndex forward.
        /// </summary>
        private void OpenObject(string cn)
        {
            //close the file if necessary
            try
            {
                    if (Stream_Structure1 != null)
                    {
                        Stream_Structure1.Close();
                    }
                    
            }
            catch (IOException e)
            {
                throw new OpenerException(304, "Error closing file \""+ cn +"\".");
            }
            
            int idx;
            int idx2;
            String Suffix;

            //replace the "?" placeholders with the zero-padded file index
            if(cn.IndexOf("?")>0)
            {
               //move on to the next part when the current one is exhausted
               this.SwitchOnError=true;
                
               //parse off the extension or position for a filename index
               idx=cn.IndexOf("?");
               idx2=0;
              
               // Counts the unbroken "?" run starting at the first "?", which must not be at
               // position 0. Example: "data???.bin" at index 7 opens "data007.bin".
               for(int i=idx; i < cn.Length; i++)
               {
                   if(cn[i]=='?')
                   {
                           idx2++;
                   }
                   else
                   {
                           break;
                   }
               
               }
               
               Suffix=Convert.ToString(this.CurrentFilenameIndex);
               
               // Zero-pads to the width of the run; an index wider than the run is kept whole.
               while(idx2 > Suffix.Length)
               {
                 Suffix="0" + Suffix;
               }
          
               cn=cn.Substring(0, idx) + Suffix + cn.Substring(idx+idx2);
            
               //Increment the file index for the next part
               this.CurrentFilenameIndex++;
            }
            
            //a file without a part index must exist
            if(CurrentFilenameIndex == 0 && new FileInfo(cn).Exists==false)
            {
                // For numbered names the index is already at least 1 here, so this existence check
                // applies only to unnumbered names; a missing numbered part is handled by the open
                // failure below.
                throw new OpenerException(4, "File \"" + cn + "\" does not exist.");
            }

            try
            {
                    //try to open the file
                    this.Stream_Structure1 = new BufferedInputStream(new FileInputStream(cn));
            }
            catch (IOException e)
            {
                    //if the next part can't be opened, stop switching and step back the file index
                    if(CurrentFilenameIndex > 1)
                    {
                        // When a later part cannot be opened, the stream becomes null to mark the
                        // end, and the index steps back so GetIndex reports only the parts
                        // actually opened. A failure on the first part, numbered or not, throws
                        // instead.
                        this.Stream_Structure1=null;
                        this.SwitchOnError=false;
                        this.CurrentFilenameIndex--;
                    }
                    else
                    {
                        throw new OpenerException(4, "Cannot open file \"" + cn + "\" for reading.");
                    }
            }
            
            
        }
        
        public override int Read()
        {
            // An Available of 0 triggers a switch; Available may already have switched, so this
            // extra call only moves past a part that also reports nothing available.
            if (SwitchOnError == true && Available() == 0)
            {
                OpenObject(this.Filename);
            }
            
            // A null stream marks the end of the series and is reported as -1.
            return (this.Stream_Structure1 == null ? -1: this.Stream_Structure1.Read());
        }
        
        public override int Read(byte[] buf)
        {
            return Read(buf, 0, buf.Length);
        }
        
        public override int Read(byte[] buf, int off, int len)
        {
            int x=0;
            int i=0;
            
            if(buf == null)
            {
                throw new NullReferenceException();
            }

            if ((off < 0) || (off > buf.Length) || (len < 0) ||
                (off + len > buf.Length) || (off + len < 0))
            {
                throw new System.Exception();
            }
            else if (len == 0)
            {
                return 0;
            }

            // The first byte is read on its own so that end of data gives -1 rather than a count
            // of 0.
            x=Read();
            
            if(x == -1)
            {
                return -1;
            }
            
            buf[off] = (byte)x;
                          
            try
            {
                    // Bytes come one at a time through Read so a block can span two parts; the
                    // loop stops early at end of data.
                    for(i=1; i < len; i++)
                    {
                            x=Read();
                            
                            if(x == -1)
                            {
                                break;
                            } 
                            
                            if(buf != null)
                            {
                                buf[off+i]=(byte)x;
                            }   
                    }
            }
            catch(IOException)
            {
            }
            
            // i is the number of bytes stored. Example: len 10 with 4 bytes left returns 4.
            return i;
        }
        
        public override long Seek(long i)
        {
            // Seeks only within the part currently open; positions are not carried across parts.
            long p=Stream_Structure1.Seek(i);
            return p;
        }
        
        public override int Available()
        {
            if (SwitchOnError == true && Stream_Structure1.Available() == 0)
            {
                OpenObject(this.Filename);
            }

            // Gives 0 once the series has ended and the stream is null.
            return (Stream_Structure1 == null ? 0: Stream_Structure1.Available());
        }

        public override void Close()
        {
            // Closes only the current part, because each earlier part was closed when the switch
            // away from it happened.
            if(Stream_Structure1 != null)
            {
                Stream_Structure1.Close();
            }
        }
        
        public override bool MarkSupported()
        {
            // Reports on the current part only.
            return Stream_Structure1.MarkSupported();
        }
        
        /// <summary>
        /// After the series ends, this equals the number of parts opened.
        /// </summary>
        public int GetIndex()
        {
            int idx=this.CurrentFilenameIndex;
            return idx;
        }
        
        StreamBase Stream_Structure1;

        String Filename;

        bool SwitchOnError;

        int CurrentFilenameIndex;
    }
}
