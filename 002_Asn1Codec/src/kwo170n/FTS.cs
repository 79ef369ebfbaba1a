using System;

namespace kwo170n
{

internal abstract class FTS : IChaCha20Events
{
    public virtual void OnBytesPutInBuffer(int amount, string content)
    {
    }

    public virtual void OnBytesPutInTemp(long amount, int percentDone)
    {
    }
    
    protected FTS() : base()
    {
    }

    internal static int NextValue<T0>(T0 random, int minValue, int maxValue, int key1, int key2) where T0 : System.Random
    {
        char[] first = nXQ.DK;
        char[] second = npL.P;
        int result = 0;
        int round = 0;
        int state = 1;
        while (true)
        {
            switch (state)
            {
                case 1:
                    round = 0;
                    state = 8;
                    break;
                case 8:
                    state = (((key1 ^ key2) - 78) ^ round) == 0 ? 5 : 6;
                    break;
                case 5:
                    result = random.Next(minValue, maxValue);
                    state = second[134] - 36934;
                    break;
                case 6:
                    result = 14;
                    state = first[249] - 51915;
                    break;
                case 4:
                case 10:
                    state = first[249] - 51915;
                    break;
                case 11:
                    round++;
                    state = 3;
                    break;
                case 9:
                    state = 3;
                    break;
                case 3:
                    return result;
                case 0:
                case 7:
                    state = 8;
                    break;
                default:
                    state = 1;
                    break;
            }
        }
    }
}
}
