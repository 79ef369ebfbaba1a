using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Asn1Codec;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>003's deflate input pieces (BitBuffer, DynamicBlockReader, its Huffman table), LZW and OpenPGP subkeys.</summary>
  public class P003InflateTests
  {
    /// <summary>Runs a program in dir; its standard output as bytes.</summary>
    private static byte[] Run(string dir, string command, string args)
    {
      var info = new ProcessStartInfo(command, args)
      { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
      using (Process p = Process.Start(info))
      {
        var output = new MemoryStream();
        p.StandardOutput.BaseStream.CopyTo(output);
        string error = p.StandardError.ReadToEnd();
        p.WaitForExit();
        Assert.True(p.ExitCode == 0, error);
        return output.ToArray();
      }
    }

    private static string TempDir()
    {
      string dir = Path.Combine(Path.GetTempPath(), "p003inf-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      return dir;
    }

    /// <summary>Text of words drawn at random: long enough that the LZW codes grow to 16 bits.</summary>
    private static byte[] Words(int count)
    {
      var random = new Random(11);
      string[] words = Enumerable.Range(0, 4000).Select(i => new string(Enumerable.Range(0, 3 + random.Next(8)).Select(j => (char)('a' + random.Next(26))).ToArray())).ToArray();
      var text = new StringBuilder();
      for (int i = 0; i < count; i++)
        text.Append(words[random.Next(words.Length)]).Append(i % 12 == 11 ? '\n' : ' ');
      return Encoding.ASCII.GetBytes(text.ToString());
    }

    /// <summary>
    /// gzip's dynamic-Huffman deflate data, handed to the Inflater one byte at a time: the bit input takes each odd
    /// byte into its bit word, the table reader and the Huffman table stop and resume wherever the input runs out.
    /// </summary>
    [Fact]
    public void InflaterDecodesGzipDataFedByteByByte()
    {
      byte[] data = Words(20000);
      string dir = TempDir();
      File.WriteAllBytes(Path.Combine(dir, "words.txt"), data);
      byte[] gz = Run(dir, "gzip", "-9 -n -c words.txt");
      Directory.Delete(dir, true);
      // the raw deflate data stands between gzip's 10-byte header and its 8-byte trailer
      Assert.Equal(data, InflateByteByByte(gz, 10, gz.Length - 8, 1000));
    }

    /// <summary>
    /// Taken a byte a call, the Inflater fed a byte at a time comes to hold 24 bits or more when the next byte comes:
    /// that byte waits in the input rather than being shifted past the top of the bit word.
    /// </summary>
    [Fact]
    public void InflaterKeepsEveryBitOfInputGivenWhileManyAreHeld()
    {
      byte[] data = Words(500);
      var deflated = new MemoryStream();
      using (var deflate = new System.IO.Compression.DeflateStream(deflated, System.IO.Compression.CompressionLevel.Optimal, true))
        deflate.Write(data, 0, data.Length);
      Assert.Equal(data, InflateByteByByte(deflated.ToArray(), 0, (int)deflated.Length, 1));
    }

    /// <summary>
    /// A dynamic block whose literal/length code is two 2-bit codes ('a' and end of block: half the code space left
    /// unused; zlib says "invalid literal/lengths set") is refused rather than decoded.
    /// </summary>
    [Fact]
    public void InflaterRefusesIncompleteCodeLengths()
    {
      byte[] data = { 0x05, 0xc0, 0x81, 0x08, 0x00, 0x00, 0x00, 0xc0, 0x30, 0xd6, 0xfb, 0x4b, 0x7c, 0x08 };
      Assert.Throws<MimeCodecException>(() => InflateByteByByte(data, 0, data.Length, 100));
    }

    /// <summary>Inflates data[offset..end) handed over a byte at a time whenever the input is empty, size bytes a call.</summary>
    private static byte[] InflateByteByByte(byte[] data, int offset, int end, int size)
    {
      var inflater = new Inflater();
      var output = new MemoryStream();
      byte[] buffer = new byte[size];
      while (!inflater.IsFinished())
      {
        if (inflater.IsInputEmpty() && offset < end)
          inflater.AddInput(data, offset++, 1);
        int n = inflater.Inflate(buffer, 0, buffer.Length);
        Assert.True(n > 0 || offset < end || inflater.IsFinished(), "input ran out");
        output.Write(buffer, 0, n);
      }
      return output.ToArray();
    }

    // half.zip, made by p7zip 16.02 (`7z a -tzip -mm=Deflate64 -mx=9 half.zip half.txt`): one entry, method 9, 5346 bytes.
    private const string Deflate64Zip =
        "UEsDBBUAAAAJAM9Cjl1Mq9BoTBQAANABAQAIAAAAaGFsZi50eHRk1guSWzEIRNG1SvtfRCoepKNbz8nI+gINDXitvfde+//333yv3/dvPfvZ+/"
      + "u/9tz9bc7nJ2jP1Xn4/jtfR8KVPWfn3cjedIz4PXa6emej/VyfyYg1ndcOXLh4LOKNayvNA/ZAfjYpmz+qbF84c3bdzf/kc4jZQCXpyADajOfE"
      + "g/GA1+ZZuHZMYQP8tQZdDkavRjEY85TTQT+OM1LJ9FEeRMhdD6+A4LSQgbsCBsS1cE98ZcwBBuMFh0c4hZkPYh+MpX3Wr/HJYwJHmNW4A7SjgZ"
      + "XAAA/+eaAUJNBkSQZkp8Bd0Z2B/8UHdwUSfW484aFvN0ANCCwylD7bUvgTaaRTsnA4FogYL9tB8jkxVQvKPPqQFItdCrKH/nIDQ67YsGwbSkRO"
      + "pZ9yub8oZLnnHGZ7NAI4uzN3JjgeCwZf8ojwp86nITm9q5km6N/kALCrlz3kpuhl02Gb16fJ6klAJBnjTrj0Zx50bkwjtwkIWnAGE5hHOoq9pG"
      + "va0koUnkFD1tlFVDrZJcGgchkShQDhwAsR0QKf9ZkEEKj+hsnztsMlecGnmC8MPvOQE9VHkNkbZmgOQW6RXmJK9gyktompIN/oGNoHAccepKFm"
      + "7oAWBLbcKwNfVpdA6N8mGEr2Z43k/sqnXW7AP1Og+DBN3Wwh5ytNrgot61M/+JAgJAq4JI1HfpNL5zKTtuJ0B60khYfKmI0npwSJdEaGKTyClJ"
      + "y3OaoHekE7muyAODBljl2p7o7qyoiYTl/YUTX6JC9ibhUu/Ebh+qfWi4q+wO1SCr6UBO7mUXMCxanlt7aBm2NUI/QsSEWn1k8sKgtaL8lWtmXb"
      + "t3cxMfUek0N7uacgqwnmylER3f1Pj/hHhh0cQQyDMBSt1f03kUtmPm90dfAuCCEwVoPFGdCdd6VrjjAHMoQRsl7wFrQctLDrI4PhkWkHylhadk"
      + "wBBRLEt0vmMCCzCwmUcIs1eRirqX1bmnmwx1c+uuMb1sm6JOSjGsiWIOQicMTbJmbSGCpOUqpVnZEKal4JzZbZDFWZIf352ddvGNV77RXWmA+i"
      + "JoZwiFUKuvP9uUojCDAOGRyqVOsvODMz/Hcy5PdKrxyjGKYv024cADeFwZnnDMGQLPR4Y9KVXSMe1tPE9nFVOaso9Gsm+ydf/7NEI3MILgMKQV"
      + "kN3P5b5Zi1SQ7BBzAq9GTmeFh88U9LioVeHyaMsr6g3CfIjCzBB5jyvAzlNCWHRha8ziRu9ihLmYkvRsqR+MwjOGBp6kXExoA/hYqsNrbhOGoe"
      + "W2ut+4hGcjRjK2P9gVuYdNZFerZZJHPw57beaxwBHSOiWB7Q+vLCzUp5piCo06Wgn/o15CK6h6yOTJkJtWo6VS9vFJbKk/6UQyTRrWq4Tgzq8H"
      + "/mQvvaIYaVGGQhunYcgB6B3UKr8M652+5zq7PCU3ub/dH83b+bK8Jv6CFEAim605Lul2Sg+9ICbMErBNIYHk3wKB03yMBCI3k1QkmWLKTCV+u+"
      + "GlD0aflDZNiVarF2ZCCsV3TeHQJz8U/VH0eysPLQ/EelwbHyTAbCnG6fB8i9zaCG7sg7TxB0sF7NFoDTZsV8DvtiEeBphbCITMbWwiWDoJfjEi"
      + "dik+MDCc6DQ9pfzLkEKA6ifS9/yU30JRfsfBm2tIq9CCE8KxFAgiJQxuhbK5tqL45+ZNtJbsQwDETRs1r3P4RXxMdDJUgnLbctTiKLQ1Ib7HZv"
      + "0tuKi7lFt8dMJm6KZalxy4M9uuUY1EsLBxa9RSO+9j63+MPzDngglkc8DbK2A9voQhkioK7eN9ZyP8Rn7HVqei1uvp+m0JqoWprt79tyyRR70C"
      + "bLQIQ0DkEp1gf39mjYjACs2dkULWEJJsQ4WSKjMwfb2I1xSv36GpM0JglWHWisOAzLLZ642Z32GVM6YpYdiIhYj0h0CFYKAlqpHQMLrD2XLqFt"
      + "MvGaaItRDRDsjDvMsEuHEyemX9QRZiP2EWTEVKlfJgB6YKqnqwDZoVU0LTThP7VeKj1tTMzZ84Za0snKPehmw8LCijcWu42725OV8NJogZt4x1"
      + "rL89w4yqUCRaUbEPhkT6QLHCPdZopnvzy1u/rAKmBKxJ0/9iRG/lQJKEkjTf1QbyYdEnEmVFwp2/fwaXJ44o4XfU2MGlZwM76JP0wZhLTJs7kz"
      + "Z5DoiPqNv/eVupS+LbIERIBV89ubJrFlDAvAT8sfeRh/SCvQ8/3Buh02K3wt92VCL2e2vEfOlAdWW4m1U6NFm+tHkUgCJ0hOTlYhpjGg70CBsC"
      + "in5A2iK7LQfPgYjAmEndRWukEfGlOpjb6hxgGixHe6VYaRqtvMy2aZk37T2RoIN34BVQI6Haxz6IWNomG6s3pXnjjudCVn9Rz3U0SIBQLbVqeE"
      + "EcrFqoRDzNb18LWLuHzpHcpKv0lNIlpI5PZQwwMA8HHfU3omwIcTZ6qsN/hqKBKYiqhxOILQrrhVOkX0TDKnSXcW8dhv9AMQaIeRTsgte+4qHo"
      + "CL25Io056xdF+CZCx5uhRkLpIIXExdiSgtWxfKswymFequmUdmaqChnXbVAuM3JrcGLFhIylaHWrUz25o5R47fPr7RxCkWq54wJDSNKnLiVGS4"
      + "jTbiS5zYhtraPRhDLmCcwhiIqx0X1to+iHg6qWPAHGJSwPXpon0TXFsWXFIs42MMkAgHDGCHDItGZ3EUmdFn0w7qMbmPqIMLUCrADvfxf3/cBh"
      + "HwgL59b1ZK9GsZ+JcRSnsGZ57gsOUAqzQByiF6JRcCm71nFKMjjnTZBaRzvO9lhyUczhMOOK9mQqd3NJ8CKKQ2u2DpWrRALG4DB8ikaTulRg4H"
      + "NBSR/8qjESSmGY1mqqwlsZiIIjvorSgSgweMiyoUsGd4m4hRtEDfwJcZ98oIR5waXuejtiPw0SlqBiTVFvADV5tapxCeUDDWXnE0EQ4RkMExeC"
      + "iNAC2yIFWEFAJXF4hrIUKR4zZkDBs6ZPjvOvhzGusteGqVKeWFNpt/dSLKDBj3l2nNoscuZCodc/Ao2ScenhOMuLtE7G8bNkvY07wSULfAhylc"
      + "99dUgmeU3Yx6hu/xD+Ms7UKAgegNKpCo0oKsIzkKD3VbIJNQN4dFOhQAH27P68Hxfc62q6Um8STh3mEJEaM3mLnYdN2xAKevcKXESbvSckCAMw"
      + "hEbYrG/6hUAi+Avkt9JH9hnLJji9GCGHe4G/nQ4Igq2wQfo+JKHNYmkRe6Y7xpq40gKUWCYmIJ9CI+jNeihXQb/K3TWPsdwkCLDlUI5QKMC2N/"
      + "Nu7j2pEYBqJorp1/EL1856I4Tn8kNg1sAQRUUIgIvCoFpK/GNXzDzNzAw7OFLVsAahZc+IRJxHvA04Z5kdH8vYmyL3zX08f6Bgixxf5+mEMAqa"
      + "jjKlS/Y5EB93aXb/4VNiRCFoRNrsjEuPNMz5XJcjuCte0GQYASLXXkFIxLsAGkbC1GW1x/TtQxZKuu8ZWq1TF7a7QAg1IWI6jBdHbpkzoROti3"
      + "utkPGNbYeM7ATbkJoMC07pNjZTSmJEvIhnfZLxJQrM0ibQJ14qXpOMfERbKm4FBgMeyB679DmD413QP3bFkVOVhkg8YaktmA3yYX6R5uK+zegM"
      + "l0R3gBEl0My7CSBgPACyOsWB1ZAEuARJx9H3gFMgC0qUHdE4RtO0RzG07o1GBI7DSNZnSuhL86Z4X40dqgBjDPBLCZBLlmTgMsHjfMn+CJpH2v"
      + "zElyW45AIH0Pcq4gAdps+WtNGWASFXCgRApLvXpCh4t0dH7yB79mr6aEhnDfuy87z7hmT5q1aPs1u7ulh+dKZsExOkYlrrdG1t/aU+QJnun99N"
      + "ncGCNM7zcsxyOG7A8MnuI10BA0sCyYLtgGNybhMwxOSo1VYa41dELxg6nhHVYE927msc/NM3dyaQPPI4713BMKRM4xfi0vTWz7HSkTRZqnVqUV"
      + "vta8GVBDPuJQgatWX6k0565U6Svw7H3ydhca93wDD1/qm50gBpTL2qAoH/uBULx1k8HqNrXYTwSu7zNs+UDkbGJqLjhOjOtDoBdKjecH5qOeWr"
      + "ZVovZvUGFh9rouF25ojx5vHe3iiYcD7Ih7DSHMEVgSPGUPgC0IIvr2Is1Z+ztBNBU2BOQo+QxaBKgH1LWoiYmloJdTNljkuFWpxM9xVqjpbc30"
      + "FD3SG4NP7DmIT2m3CmwgkYRozcE0ZhS5muWYUV30ReBtkrQhE3QwjVZJPd3WWLMzKYQ+CE3JYoGrRsIG2K9mxUz+FNOx9WcjAB9Q9YiVJCJDDL"
      + "c4+dBuGjuaAXgT8oJVWwy8ScStMLDtjOklGTHDlIxif+UoFV0WxaFm9nxAXPgxLR7r5bmP9ta2mZSgLXV1S9I3gbMbZephoon35Ezh9ZGmSHEE"
      + "eDY+BqP2wqOM5suHsmraKV3tTnwX1WqVqUJJazbQbvn0QOL2jEWVSj+ayy4/VYKTgpVYr70RK4rDoHdDqZsFlCgA2zrHw+1F+g2Rvduw8FvTlk"
      + "w10OMwhmuE27bW+5TGNHPUUk72vncqgs1+a5VA0RpNuZYZFusDMkClJuvwziBBLZcgiaQsgev0u6chG2SJsbf/OI+Y9JlVhozmI/gUuSZq4xls"
      + "hDWjwF5CO5OwXuDvxZ2tGNfIpLoju3IgnZoDk/eVw1kgUqFOq4RH5SkTl6yxvnOhNQAEcyqGJtSPTay0Xq1ZIl5LeJ041Gs1tw2yMxpWJ90fFt"
      + "SyZomgwWhEQkU6yHJmIOOqKsxtLGKC9mK5k2LNkWG6lV9qNcWSBM+GJyZS/BuzJ7HhF3yrqEJN3s1MalncsWVQt/5Ahq0lMP0DVvb4cWOv8QHk"
      + "CVEvHc/OY86I4GultsuqA+LGo/lk3bW5yFyiKqrVZpFB89t+WQhv7oYn9enNy7ktUcMANlPTsV81JuRHDJcU5p+MsDkz+DevR4AGRN2WpP1WeJ"
      + "UYazW5ViIoAwkAx7oAHKeyF8bBZAuuSZ8wRRoPW7VjNj3r/nCh06Xi1RBzI1Y2ctp6DjvBZmpjK0RG20mAQUbrXhEZByEzCd8GBg0SnG91hjZm"
      + "+g+VPy0qVonSrXEmov5olNG7BLIUCPOL69YWbE4ZwErAqWpImClOkb2CBCg9kB4d7ASraYlL0tJgSI61pBqXZTQ+Rx22RQp9ixhGFRF1eJ0g92"
      + "u+PicashqmAx60xcmi4fPo7+N0PWsCR6SqoBKSuHXc+espUxYNwYYlMhpiMZlbtilCxAhI6uFxwdI/LyecUkRiJhiVQMO3IuyG76AF8Jv4X8Sn"
      + "M47H/de0H2qlokQ3Q+mbT8aVTRmY0FgEp85bnWnaXQvR5B05SdUgQ1zgpEz3rovkMEhY26q0k3fuxUYpIUZcEV8y49S1oaSGdnJB623O2KrDSd"
      + "/SGzxUFPWqcEkNqMe86zv2mXjA+pDYSzypmt+4kowwP1s1RuAPjIhdePN4gjASLPHDJG95G1STpOEhgUtM2KD2a4EqTMaBcgykmtz41hqDKGVQ"
      + "8yByBKTSvsG3tQxwOF8Pi70jHvId8lciInsIDZ/NjZGwibL8t7cgw9SY06Kv2wZzTI8a8tpL0iFORgq8ydJqX2eIlkFDFUFJb4hfPWFYSaJTYD"
      + "TNe26gH5WVLW1hShwXTl1oNZ03zwBJ22FARDmiqS6Ug4xoS2bJZJ8Ar//rD4poBXS3ixxirbO14n1B/bQkolLq6l7hb+e0RYTqQrb2HHDTt4kG"
      + "EhTn3Bb31QYDCn9GB82N4+P4NN46FnEWO0bUTWK5kEUHUybt29fDY96NhJX3Xlo+i9SeUWwTFyBh/XbH1zf6prP4MHUwgk2woHH3Ijwaf2I/ah"
      + "s9mlaTJrLe4nmJiObrKuBVM98LhwY3CvfYKONpidm8KYR3K8lWAzAIukwhkt1T9BtIC1s3pxzInu3tjO2fWd88LsarGeX5dE5gUiz6I4QyiMR1"
      + "bHNEDDXRgQnfADn7hA1dz+CXvbliD7zS2TI0ArVSvwDy/EwtNVCtte3oB8uJrZIPmKWnUAzJLdIzsyXaWMsjYPMueYhoPMUxMrbHBwYY02xL5o"
      + "SjXnSBv5SuNirmPWnorfKM0hJpuq/5pQ7oOonBATrUNC5SblSDXCs6qiUIizkVeTYt3T2JePKSKiOzSIvNzERO7QrBwsZasERmhbBb9Xa/oC3k"
      + "ubl7grsxFojjtIHrifZLJd8lvcj4RhQwjHWuU94v6tL/Omuv/d5oczwzOt9T3CHLh82jxTeskRqiXTOQsjw5gsA4jfeiRW+NtkwISnTCkTELJD"
      + "WF/WJpcyObNbkAt42wQy86bFjfCv64hVLHawTW1M16VkIwC6Ni27gHsqzbY5OS6OQ6XrRT4/ayzrILU0HAri3vMgSwnoJeJ6tnOE4qZkbUADrC"
      + "c26SR7omZAMRfBno1l/cHRFVMsSzhZAhwavx2xZQJyaqUOKSjv7k3sEJADAIBMH+u/Ypy5UwJQRBvGDCJOM1X+16dQJyb3TnVWHGiRSrHaPr4G"
      + "3i8xlGE1km95z9S8s7B3jnAO8c4J0DvHOAdw7wzgHeOcA7B3jnAO8c4J0DvHOAdw7wzgHeOcA7B3jnAO8c4J0DvHOAdw7wzgHeOcA7B3jnAO8c"
      + "4J0DvHOAdw7wzgHeOcA7B3jnAO8c4J0DvHOAdw7wzgHeOcA7B3jnAO8c4J0DvHOAdw7wzgHeOcA7B3jnAO8c4J0DvHOAdw7wzgHeOcA7B3jnAO"
      + "8c4J0DvHOAdw7wzgHeOcA7B3jnAO8c4J0DvHOAdw7wzgHeOcA7B3jnAO8c4J0DvHOAdw7wzgHeOcA7B3jnAO8c4J0DvHOAdw7wzgHeOcA7B3jn"
      + "AO8c4J0DvHOAdw7wzgHeOcA7B3jnAO8c4J0DvHOAdw7wzgHeOcA7B3jnAO8c4J0DvHPgyr1jAQAAAIBB/taz2FMk8c8B/jnAPwf45wD/HOCfA/"
      + "xzgH8O8M8B/jnAPwf45wD/HOCfA/xzgH8O8M8B/jnAPweu50BQSwECPwMVAAAACQDPQo5dTKvQaEwUAADQAQEACAAkAAAAAAAAACCApIEAAAAA"
      + "aGFsZi50eHQKACAAAAAAAAEAGABhnJdBpIvdAQAAAAAAAAAAAAAAAAAAAABQSwUGAAAAAAEAAQBaAAAAchQAAAAA";

    /// <summary>
    /// The zip component extracts a Deflate64 entry 7z made (LargeWindowInflater over the Inflater's bit input): the
    /// text repeats its first 33000 bytes, which only the 64 KB window's distance codes reach.
    /// </summary>
    [Fact]
    public void ZipComponentExtractsADeflate64EntryThat7zMade()
    {
      var text = new StringBuilder();
      int x = 1;
      for (int i = 0; i < 33000; i++)
      {
        x = (int)((x * 1103515245L + 12345) & 0x7fffffff);
        text.Append("ab"[(x >> 16) & 1]);
      }
      string dir = TempDir();
      try
      {
        File.WriteAllBytes(Path.Combine(dir, "half.zip"), Convert.FromBase64String(Deflate64Zip));
        var zip = new ZipArchiveWriter(null, new object());
        zip.SetArchivePath(Path.Combine(dir, "half.zip"));
        zip.SetBasePath(Path.Combine(dir, "out"));
        zip.Extract();
        Assert.Equal(text.ToString() + text, File.ReadAllText(Path.Combine(dir, "out", "half.txt")));
      }
      finally
      {
        Directory.Delete(dir, true);
      }
    }

    /// <summary>The gzip component in mode 1 (UNIX compress) unpacks a .Z file that compress made.</summary>
    [Fact]
    public void GzipComponentExtractsWhatCompressMade()
    {
      string dir = TempDir();
      try
      {
        byte[] data = Words(150000);
        File.WriteAllBytes(Path.Combine(dir, "words.txt"), data);
        File.WriteAllBytes(Path.Combine(dir, "words.txt.Z"), Run(dir, "compress", "-c words.txt"));
        Directory.CreateDirectory(Path.Combine(dir, "out"));
        var gz = new ArchiveProcessor(null, new object());
        gz.SetMode(1);
        gz.SetArchivePath(Path.Combine(dir, "words.txt.Z"));
        gz.GetLength(Path.Combine(dir, "out"));
        gz.ExtractAll();
        Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "out", "words.txt")));
      }
      finally
      {
        Directory.Delete(dir, true);
      }
    }

    private static string Gpg(string home, string args)
    {
      return Encoding.ASCII.GetString(Run(home, "gpg", "--batch --homedir " + home + " --passphrase '' --pinentry-mode loopback " + args));
    }

    /// <summary>The key id and usage of each subkey gpg lists in home ("keyid:e").</summary>
    private static string[] Subkeys(string home)
    {
      return Gpg(home, "--list-keys --with-colons").Split('\n').Where(l => l.StartsWith("sub:")).Select(l => l.Split(':')[4] + ":" + l.Split(':')[11]).ToArray();
    }

    private sealed class NoEvents : IPgpEventSink
    {
      public void OnItemNotified(int id, string data) { }
      public void OnFilesExtracting(string name, string type, string[] files) { }
      public void OnPasswordRequired(string name, string type) { }
      public void OnArchiveSaving(string name, string property, string path) { }
      public void OnErrorReported(string keyId, int result) { }
      public void OnEntryCompleted(string name) { }
      public void OnBytesProcessed(long bytes, int index, int count, bool[] flags) { }
    }

    /// <summary>
    /// Public subkeys (tag 14) of a gpg key: the processor encrypts to the encryption subkey (not the primary key or
    /// the signing subkey), and the public key the key manager writes keeps both subkeys for gpg.
    /// </summary>
    [Fact]
    public void GpgKeySubkeysAreKeptAndTheEncryptionSubkeyIsUsed()
    {
      string dir = TempDir(), home = Path.Combine(dir, "home"), other = Path.Combine(dir, "other");
      Directory.CreateDirectory(home);
      Directory.CreateDirectory(other);
      try
      {
        Gpg(home, "--quick-gen-key 'Alice <alice@example.test>' rsa2048 sign,cert never");
        string fpr = Gpg(home, "--list-keys --with-colons").Split('\n')[2].Split(':')[9];
        Gpg(home, "--quick-add-key " + fpr + " rsa2048 encr never");
        Gpg(home, "--quick-add-key " + fpr + " rsa2048 sign never");
        string[] subs = Subkeys(home);
        Assert.Equal(new[] { "e", "s" }, subs.Select(s => s.Split(':')[1]));
        Gpg(home, "--output " + Path.Combine(dir, "pubring.gpg") + " --export");
        Gpg(home, "--output " + Path.Combine(dir, "secring.gpg") + " --export-secret-keys");
        var manager = new MessageChannel(null);
        manager.Apply(dir);
        manager.SetFlag(Path.Combine(dir, "out.asc"), true);
        Gpg(other, "--import " + Path.Combine(dir, "out.asc"));
        Assert.Equal(subs, Subkeys(other));
        var pgp = new PgpProcessor(new NoEvents(), new object());
        pgp.GetEncryptionKeys().Add(new PgpKey2(dir, "*"));
        pgp.SetInputMessage(Encoding.UTF8.GetBytes("hello"));
        pgp.Encode();
        File.WriteAllBytes(Path.Combine(dir, "m.gpg"), pgp.GetOutputMessage());
        Assert.Contains("pubkey enc packet: version 3, algo 1, keyid " + subs[0].Split(':')[0], Gpg(home, "--list-packets " + Path.Combine(dir, "m.gpg")));
      }
      finally
      {
        Process.Start("gpgconf", "--homedir " + home + " --kill gpg-agent").WaitForExit();
        Process.Start("gpgconf", "--homedir " + other + " --kill gpg-agent").WaitForExit();
        Directory.Delete(dir, true);
      }
    }
  }
}
