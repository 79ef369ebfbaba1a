namespace kwo170n
{
    sealed class GzipHeaderReader : kwo170n.Fvp
    {
        internal const int StateMagic = 100;
        internal const int StateFlags = 110;
        internal const int StateFixedFields = 120;
        internal const int StateExtraLength = 130;
        internal const int StateExtraData = 131;
        internal const int StateFileName = 140;
        internal const int StateComment = 150;
        internal const int StateHeaderCrc = 160;
        internal int flags = 0;
        internal int state = 100;
        internal kwo170n.GrowableByteBuffer checksum = new kwo170n.GrowableByteBuffer();

        public GzipHeaderReader()
        {
            this.L(3);
            this.state = kwo170n.GzipHeaderReader.StateMagic;
        }

        public override void YY(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
        {
            System.Int32 low, high, length;
            System.Byte value;
            switch (this.state)
            {
                case kwo170n.GzipHeaderReader.StateMagic:
                {
                    this.state = kwo170n.GzipHeaderReader.StateFlags;
                    this.L(1);
                    break;
                }

                case kwo170n.GzipHeaderReader.StateFlags:
                {
                    this.flags = buffer[offset];
                    this.state = kwo170n.GzipHeaderReader.StateFixedFields;
                    this.L(6);
                    break;
                }

                case kwo170n.GzipHeaderReader.StateFixedFields:
                {
                    if ((this.flags & 4) != 0)
                    {
                        this.state = kwo170n.GzipHeaderReader.StateExtraLength;
                        this.L(2);
                    }
                    else
                    {
                        if ((this.flags & 8) != 0)
                        {
                            this.state = kwo170n.GzipHeaderReader.StateFileName;
                            this.L(1);
                        }
                        else
                        {
                            if ((this.flags & 16) != 0)
                            {
                                this.state = kwo170n.GzipHeaderReader.StateComment;
                                this.L(1);
                            }
                            else
                            {
                                if ((this.flags & 2) != 0)
                                {
                                    this.state = kwo170n.GzipHeaderReader.StateHeaderCrc;
                                    this.L(2);
                                }
                                else
                                {
                                    this.L(0);
                                }
                            }
                        }
                    }
                    break;
                }

                case kwo170n.GzipHeaderReader.StateExtraLength:
                {
                    low = buffer[offset] & 255;
                    high = buffer[offset + 1] & 255;
                    length = low + (high << 8);
                    if (length > 0)
                    {
                        this.state = kwo170n.GzipHeaderReader.StateExtraData;
                        this.L(length);
                    }
                    else
                    {
                        if ((this.flags & 8) != 0)
                        {
                            this.state = kwo170n.GzipHeaderReader.StateFileName;
                            this.L(1);
                        }
                        else
                        {
                            if ((this.flags & 16) != 0)
                            {
                                this.state = kwo170n.GzipHeaderReader.StateComment;
                                this.L(1);
                            }
                            else
                            {
                                if ((this.flags & 2) != 0)
                                {
                                    this.state = kwo170n.GzipHeaderReader.StateHeaderCrc;
                                    this.L(2);
                                }
                                else
                                {
                                    this.L(0);
                                }
                            }
                        }
                    }
                    break;
                }

                case kwo170n.GzipHeaderReader.StateExtraData:
                {
                    this.L(0);
                    if ((this.flags & 8) != 0)
                    {
                        this.state = kwo170n.GzipHeaderReader.StateFileName;
                        this.L(1);
                    }
                    else
                    {
                        if ((this.flags & 16) != 0)
                        {
                            this.state = kwo170n.GzipHeaderReader.StateComment;
                            this.L(1);
                        }
                        else
                        {
                            if ((this.flags & 2) != 0)
                            {
                                this.state = kwo170n.GzipHeaderReader.StateHeaderCrc;
                                this.L(2);
                            }
                            else
                            {
                                this.L(0);
                            }
                        }
                    }
                    break;
                }

                case kwo170n.GzipHeaderReader.StateFileName:
                {
                    value = (System.Byte)(buffer[offset] & 255);
                    if (value == 0)
                    {
                        if ((this.flags & 16) != 0)
                        {
                            this.state = kwo170n.GzipHeaderReader.StateComment;
                            this.L(1);
                        }
                        else
                        {
                            if ((this.flags & 2) != 0)
                            {
                                this.state = kwo170n.GzipHeaderReader.StateHeaderCrc;
                                this.L(2);
                            }
                            else
                            {
                                this.L(0);
                            }
                        }
                    }
                    break;
                }

                case kwo170n.GzipHeaderReader.StateComment:
                {
                    value = (System.Byte)(buffer[offset] & 255);
                    if (value == 0)
                    {
                        if ((this.flags & 2) != 0)
                        {
                            this.state = kwo170n.GzipHeaderReader.StateHeaderCrc;
                            this.L(2);
                        }
                        else
                        {
                            this.L(0);
                        }
                    }
                    break;
                }

                case kwo170n.GzipHeaderReader.StateHeaderCrc:
                {
                    this.L(0);
                    break;
                }

                default:
                {
                    break;
                }
            }
        }
    }
}
