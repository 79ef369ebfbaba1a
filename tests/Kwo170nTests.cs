using System;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>The SQL functions of the kwo170n registry (through their built EvdeFen copies) and the template formatters of namespace kwo170n, called directly.</summary>
  public class Kwo170nTests
  {
    [Fact]
    public void RightGivesTheLastCharacters()
    {
      Assert.Equal("llo", new EvdeFen.Functions.RIGHT().Evaluate(new object[] { "hello", 3 }));
    }

    [Fact]
    public void RightWithACountLongerThanTheTextGivesTheWholeText()
    {
      Assert.Equal("hi", new EvdeFen.Functions.RIGHT().Evaluate(new object[] { "hi", 5 }));
    }

    [Fact]
    public void SqlFunctionRejectsAWrongArgumentCount()
    {
      var e = Assert.Throws<MIRORELException>(() => new EvdeFen.Functions.ABS().Evaluate(new object[] { 1, 2 }));
      Assert.Equal("You must set one parameter.", e.Message);
    }

    [Fact]
    public void IndexOfFormatterClampsTheStartIndex()
    {
      var indexOf = new MelmeTro.Formatters.lfind();
      Assert.Equal("5", indexOf.Format("abcabc", new[] { "c", "9" }));
      Assert.Equal("2", indexOf.Format("abcabc", new[] { "c", "-3" }));
    }

    [Fact]
    public void TanFormatterTakesThePipedValueAsItsArgument()
    {
      string result = new kwo170n.TanFormatter().lW(new[] { "1" }, new string[0]);
      Assert.Equal(Math.Tan(1), double.Parse(result), 6);
    }

    [Fact]
    public void DateAddAddsThePartInAnyCase()
    {
      object result = new EvdeFen.Functions.DATEADD().Evaluate(new object[] { "Hour", 30, new DateTime(2024, 1, 1, 12, 0, 0) });
      Assert.Equal(new DateTime(2024, 1, 2, 18, 0, 0), ((Asn1Codec.FlexDate)result).ToDateTime());
    }

    [Fact]
    public void DateDiffCountsWholeUnits()
    {
      object hours = new EvdeFen.Functions.DATEDIFF().Evaluate(new object[] { "hh", new DateTime(2024, 1, 1, 0, 0, 0), new DateTime(2024, 1, 2, 6, 30, 0) });
      Assert.Equal(30L, Convert.ToInt64(hours));
    }

    [Fact]
    public void DatePartIsoWeekFollowsTheIsoRules()
    {
      // 2021-01-01 and 2021-01-03 lie in ISO week 53 of 2020 and 2007-12-31 in week 1 of 2008, whatever datefirst is.
      Assert.Equal("53", new EvdeFen.Functions.DATEPART().Evaluate(new object[] { "isowk", "2021-01-01" }));
      Assert.Equal("53", new EvdeFen.Functions.DATEPART().Evaluate(new object[] { "iso_week", "2021-01-03", "1" }));
      Assert.Equal("1", new EvdeFen.Functions.DATEPART().Evaluate(new object[] { "isoww", "2007-12-31" }));
      Assert.Equal("53", new MelmeTro.Formatters.datepart().Format(new[] { "isowk", "2021-01-01" }));
      Assert.Equal("1", new MelmeTro.Formatters.datepart().Format(new[] { "isowk", "2007-12-31", "1" }));
    }

    [Fact]
    public void FormatTakesTheFormatBeforeTheCulture()
    {
      Assert.Equal("2006", new EvdeFen.Functions.FORMAT().Evaluate(new object[] { "2006-11-04", "yyyy", "en-US" }));
      Assert.Equal("2006-11-04", new EvdeFen.Functions.FORMAT().Evaluate(new object[] { "04/11/2006", "yyyy-MM-dd", "en-GB" }));
      Assert.Equal("2006-11", new EvdeFen.Functions.FORMAT().Evaluate(new object[] { new Asn1Codec.FlexDate(2006, 11, 4), "yyyy-MM", "en-US" }));
      Assert.Equal("12", new EvdeFen.Functions.FORMAT().Evaluate(new object[] { 12.345, "0", "en-US" }));
    }

    [Fact]
    public void ReplaceFunctionGivesNullForANullArgument()
    {
      Assert.Null(new MelmeTro.Formatters.replace2().Format(new[] { "a,b", null, "-" }));
    }

    [Fact]
    public void RtrimKeepsLeadingSpaces()
    {
      Assert.Equal("  ab", new EvdeFen.Functions.RTRIM().Evaluate(new object[] { "  ab  " }));
    }

    [Fact]
    public void DateTime2FromPartsReadsTheFractionAtItsPrecision()
    {
      object tenth = new EvdeFen.Functions.DATETIME2FROMPARTS().Evaluate(new object[] { 2024, 1, 1, 10, 0, 0, 5, 1 });
      Assert.Equal(new DateTime(2024, 1, 1, 10, 0, 0, 500), ((Asn1Codec.FlexDate)tenth).ToDateTime());
      object seventh = new EvdeFen.Functions.DATETIME2FROMPARTS().Evaluate(new object[] { 2024, 1, 1, 10, 0, 0, 1234567, 7 });
      Assert.Equal(new DateTime(2024, 1, 1, 10, 0, 0, 123), ((Asn1Codec.FlexDate)seventh).ToDateTime());
    }

    [Fact]
    public void FromPartsFunctionsReadAShortFractionAtItsPrecision()
    {
      // Fraction 5 at precision 3 is .005, as in SQL Server.
      object date = new EvdeFen.Functions.DATETIME2FROMPARTS().Evaluate(new object[] { 2024, 1, 1, 10, 0, 0, 5, 3 });
      Assert.Equal(new DateTime(2024, 1, 1, 10, 0, 0, 5), ((Asn1Codec.FlexDate)date).ToDateTime());
      Assert.Equal("10:0:0.005", new EvdeFen.Functions.TIMEFROMPARTS().Evaluate(new object[] { 10, 0, 0, 5, 3 }));
      Assert.Equal("2024-01-01 10:00:00.005", new MelmeTro.Formatters.datetime2fromparts().Format(new[] { "2024", "1", "1", "10", "0", "0", "5", "3" }));
    }

    [Fact]
    public void StrKeepsTheIntegerPartAndTheLastDecimal()
    {
      Assert.Equal("1.60", new EvdeFen.Functions.STR().Evaluate(new object[] { 1.6, 10, 2 }));
      Assert.Equal("1.15", new EvdeFen.Functions.STR().Evaluate(new object[] { 1.15, 10, 2 }));
    }

    [Fact]
    public void RoundWithTruncationCutsANegativeValueTowardZero()
    {
      Assert.Equal("-2.0", new EvdeFen.Functions.ROUND().Evaluate(new object[] { "-2.5", 0, 1 }));
      Assert.Equal("-1.20", new MelmeTro.Formatters.round2().Format(new[] { "-1.25", "1", "1" }));
    }

    [Fact]
    public void SoundexCodesLowercaseLettersAndJoinsRepeatedCodes()
    {
      Assert.Equal("R163", new EvdeFen.Functions.SOUNDEX().Evaluate(new object[] { "robert" }));
      Assert.Equal("A261", new EvdeFen.Functions.SOUNDEX().Evaluate(new object[] { "Ashcraft" }));
    }

    [Fact]
    public void CeilingRoundsUp()
    {
      Assert.Equal(2.0, Convert.ToDouble(new EvdeFen.Functions.CEILING().Evaluate(new object[] { 1.2 })));
    }

    [Fact]
    public void JsonCountCountsTheValuesAPathSelects()
    {
      Assert.Equal("3", new MelmeTro.Formatters.json_count().Format(new[] { "{\"items\":[{\"p\":1},{\"p\":2},{\"p\":3}]}", "$.items[0..2].p" }));
    }

    [Fact]
    public void FromUnixTimeGivesTheDateOfSecondsSinceTheEpoch()
    {
      Assert.Equal("1970-01-02 00:00:00", new MelmeTro.Formatters.from_unixtime().Format(new[] { "86400" }));
    }

    [Fact]
    public void FromUnixTimeRejectsAMissingArgument()
    {
      Assert.ThrowsAny<MIRORELException>(() => new MelmeTro.Formatters.from_unixtime().Format(new string[0]));
    }

    [Fact]
    public void StrRoundsToTheDecimalsAsked()
    {
      Assert.Equal("3", new MelmeTro.Formatters.str().Format(new[] { "2.5" }));
      Assert.Equal("2.00", new MelmeTro.Formatters.str().Format(new[] { "1.999", "5", "2" }));
      Assert.Equal("123.5", new MelmeTro.Formatters.str().Format(new[] { "123.45", "6", "1" }));
    }

    [Fact]
    public void SoundexCodesLowercaseLetters()
    {
      Assert.Equal("R163", new MelmeTro.Formatters.soundex().Format(new[] { "Robert" }));
    }

    [Fact]
    public void JsonMaxOfAPathSelectingNothingIsNull()
    {
      Assert.Null(new MelmeTro.Formatters.json_max().Format(new[] { "{\"a\":[1,5]}", "$.b[0..1]" }));
      Assert.Equal("5", new MelmeTro.Formatters.json_max().Format(new[] { "{\"a\":[1,5]}", "$.a[0..1]" }));
    }

    [Fact]
    public void ObjectIdentifierElementReadsBackTheOidItsWriterWrote()
    {
      var writer = new kwo170n.BerEncodingBuffer();
      writer.WriteOid("1.2.840.113549.1.1.1", 6);
      var element = new kwo170n.ObjectIdentifierElement();
      element.Ye(writer.ToArray(), 0);
      Assert.Equal("1.2.840.113549.1.1.1", element.R);
    }

    [Fact]
    public void PssAlgorithmIdentifierReadsBackItsSaltLengthAndHash()
    {
      var pss = new kwo170n.PssParametersElement();
      pss.G.H = 32;
      pss.Hash.x.R = "2.16.840.1.101.3.4.2.1";
      var written = new kwo170n.AlgorithmIdentifierElement();
      written.x.R = "1.2.840.113549.1.1.10";
      written.iha = pss;
      var read = new kwo170n.AlgorithmIdentifierElement();
      read.u(written.u());
      var parameters = Assert.IsType<kwo170n.PssParametersElement>(read.iha);
      Assert.Equal(32, parameters.G.H);
      Assert.Equal("2.16.840.1.101.3.4.2.1", parameters.Hash.x.R);
      Assert.Equal("1.2.840.113549.1.1.8", parameters.MaskGeneration.x.R);
    }

    [Fact]
    public void OaepAlgorithmIdentifierWithDefaultParametersIsWrittenAsAnEmptySequence()
    {
      var written = new kwo170n.AlgorithmIdentifierElement();
      written.x.R = "1.2.840.113549.1.1.7";
      written.iha = new kwo170n.OaepParametersElement();
      // SEQUENCE { id-RSAES-OAEP, SEQUENCE {} }: every field of the parameters has its default.
      Assert.Equal(new byte[] { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x07, 0x30, 0x00 }, written.u());
    }

    [Fact]
    public void IntegerElementIsSignedBothWays()
    {
      var negative = new kwo170n.IntegerElement();
      negative.u(new byte[] { 2, 1, 0xFF });
      Assert.Equal(-1, negative.H);
      var positive = new kwo170n.IntegerElement();
      positive.H = 128;
      Assert.Equal(new byte[] { 2, 2, 0, 0x80 }, positive.u());
    }

    [Fact]
    public void SessionCacheEvictsTheOldestPastItsLimit()
    {
      var cache = new kwo170n.TlsSessionCache();
      cache.i(1);
      var first = new kwo170n.TlsSessionEntry(new byte[] { 1, 2, 3 }, new byte[] { 9 });
      System.Threading.Thread.Sleep(30);
      var second = new kwo170n.TlsSessionEntry(new byte[] { 4, 5, 6 }, new byte[] { 9 });
      System.Threading.Thread.Sleep(30);
      var third = new kwo170n.TlsSessionEntry(new byte[] { 7, 8, 9 }, new byte[] { 9 });
      cache.C(first);
      cache.C(second);
      cache.C(third);
      Assert.Null(cache.N(new byte[] { 1, 2, 3 }));
      Assert.Null(cache.N(new byte[] { 4, 5, 6 }));
      Assert.Same(third, cache.N(new byte[] { 7, 8, 9 }));
    }

    [Fact]
    public void CronExpressionExpandsAStepField()
    {
      var cron = new Asn1Codec.CronExpression("*/15 3 * * *");
      Assert.Equal(4, cron.MinuteCount());
      Assert.Equal(1, cron.HourCount());
      Assert.Equal(1, cron.GetHours()[3]);
    }

    [Fact]
    public void ValidityKeepsEachTimeFormOnARoundTrip()
    {
      var written = new APIServer.Cms.ElementPairSequence();
      written.first.e = "240101120000Z";
      written.second.e = "20510101120000Z";
      written.second.x = 24;
      var read = new APIServer.Cms.ElementPairSequence();
      read.u(written.u());
      Assert.Equal("240101120000Z", read.first.e);
      Assert.Equal(23, read.first.x);
      Assert.Equal("20510101120000Z", read.second.e);
      Assert.Equal(24, read.second.x);
    }

    [Fact]
    public void TimeElementTakesTheCurrentUtcTimeInTheShortFormBefore2050()
    {
      var time = new kwo170n.TimeElement();
      time.f();
      Assert.Equal(23, time.x);
      DateTime stamp = DateTime.ParseExact(time.e, "yyMMddHHmmss'Z'", System.Globalization.CultureInfo.InvariantCulture);
      Assert.InRange((DateTime.UtcNow - stamp).TotalMinutes, -1, 1);
    }

    [Fact]
    public void KeyTransportRecipientReadsBackItsAlgorithmAndEncryptedKey()
    {
      var written = new APIServer.Cms.KeyTransRecipientInfo();
      written.issuerAndSerialNumber.A.t = new byte[] { 5 };
      written.keyEncryptionAlgorithm.x.R = "1.2.840.113549.1.1.1";
      written.encryptedKey.t = new byte[] { 1, 2, 3 };
      var read = new APIServer.Cms.KeyTransRecipientInfo();
      read.u(written.u());
      Assert.Equal(0, read.version.H);
      Assert.Equal(new byte[] { 5 }, read.issuerAndSerialNumber.A.t);
      Assert.Equal("1.2.840.113549.1.1.1", read.keyEncryptionAlgorithm.x.R);
      Assert.Equal(new byte[] { 1, 2, 3 }, read.encryptedKey.t);
    }

    [Fact]
    public void RecipientSetReadsBackEachRecipient()
    {
      var written = new APIServer.Cms.RecipientInfoSet();
      foreach (byte key in new byte[] { 7, 8 })
      {
        var recipient = new APIServer.Cms.KeyTransRecipientInfo();
        recipient.issuerAndSerialNumber.A.t = new byte[] { key };
        recipient.keyEncryptionAlgorithm.x.R = "1.2.840.113549.1.1.1";
        recipient.encryptedKey.t = new byte[] { key, key };
        written.a(recipient);
      }
      var read = new APIServer.Cms.RecipientInfoSet();
      read.u(written.u());
      Assert.Equal(2, read.f());
      Assert.Equal(new byte[] { 8, 8 }, ((APIServer.Cms.KeyTransRecipientInfo)read.L(1)).encryptedKey.t);
    }

    private sealed class ContentSink : kwo170n.IContentSink
    {
      public readonly System.IO.MemoryStream Bytes = new System.IO.MemoryStream();

      public void Ix(byte[] data, int offset, int count)
      {
        Bytes.Write(data, offset, count);
      }
    }

    [Fact]
    public void EnvelopedDataStreamsItsEncryptedContentToTheSink()
    {
      var recipient = new APIServer.Cms.KeyTransRecipientInfo();
      recipient.issuerAndSerialNumber.A.t = new byte[] { 5 };
      recipient.keyEncryptionAlgorithm.x.R = "1.2.840.113549.1.1.1";
      recipient.encryptedKey.t = new byte[] { 9, 9 };
      var written = new APIServer.Cms.EnvelopedData();
      written.recipientInfos.a(recipient);
      written.encryptedContentInfo.contentType.R = "1.2.840.113549.1.7.1";
      written.encryptedContentInfo.contentEncryptionAlgorithm.x.R = "2.16.840.1.101.3.4.1.2";
      written.encryptedContentInfo.encryptedContent.t = new byte[] { 1, 2, 3, 4 };
      var sink = new ContentSink();
      var read = new APIServer.Cms.EnvelopedData(sink);
      read.u(written.u());
      Assert.Equal(1, read.recipientInfos.f());
      Assert.Equal("2.16.840.1.101.3.4.1.2", read.encryptedContentInfo.contentEncryptionAlgorithm.x.R);
      Assert.Equal(new byte[] { 1, 2, 3, 4 }, sink.Bytes.ToArray());
    }
  

    // openssl cms -sign -nodetach -noattr (P-256 certificate CN=kwo) of "hello cms"
    private const string SignedMessage = "MIICTAYJKoZIhvcNAQcCoIICPTCCAjkCAQExDTALBglghkgBZQMEAgEwGAYJKoZIhvcNAQcBoAsECWhlbGxvIGNtc6CCAXYwggFyMIIBF6ADAgECAhQaTD+RSEuwDVuTyKtwQhlQ4vQLSTAKBggqhkjOPQQDAjAOMQwwCgYDVQQDDANrd28wHhcNMjYxMjEzMjM0ODQxWhcNMzYxMjEwMjM0ODQxWjAOMQwwCgYDVQQDDANrd28wWTATBgcqhkjOPQIBBggqhkjOPQMBBwNCAAQXdTdYq26gcE8Kv7jkq9UX5Gm+8k/IfgqaHdRKzMfaqHgEapHnAHp/uq7PdnnbJ+LycSVW1HSmNL4ergLMiY6to1MwUTAdBgNVHQ4EFgQU2T42Fj+1mDITUqqU90be3Isv2T4wHwYDVR0jBBgwFoAU2T42Fj+1mDITUqqU90be3Isv2T4wDwYDVR0TAQH/BAUwAwEB/zAKBggqhkjOPQQDAgNJADBGAiEAlKFFvDkvEcUzMcge50HNMP3fgEsFoMItkzC+nGNxxgcCIQCKuZLZChXeE1I36M8rkeadOep15igoGB1CpDTf1harFTGBkDCBjQIBATAmMA4xDDAKBgNVBAMMA2t3bwIUGkw/kUhLsA1bk8ircEIZUOL0C0kwCwYJYIZIAWUDBAIBMAoGCCqGSM49BAMCBEcwRQIhAOY0QZ35R+yX6glweUnwj3eB596Ens2U8cHtpmbnB4CpAiB6GDlQHzVr8ldacazwQdkpje2ok8n0mDpVMOObVgs8tQ==";

    [Fact]
    public void ContentInfoStreamsTheContentOfASignedMessageToTheSink()
    {
      var sink = new ContentSink();
      var info = new APIServer.Cms.ContentInfo(sink);
      info.u(Convert.FromBase64String(SignedMessage));
      var signed = (kwo170n.CmsSignedDataElement)info.content.inner;
      Assert.Equal("hello cms", System.Text.Encoding.ASCII.GetString(sink.Bytes.ToArray()));
      Assert.Equal(1, signed.certificates.f());
      Assert.False(signed.crls.K());
      Assert.Equal(1, signed.signerInfos.f());
    }

    [Fact]
    public void ContentInfoReadsEncryptedDataWithItsAlgorithmAndCiphertext()
    {
      // openssl cms -EncryptedData_encrypt -aes128 of "hello cms"
      var info = new APIServer.Cms.ContentInfo(new ContentSink());
      info.u(Convert.FromBase64String("MFAGCSqGSIb3DQEHBqBDMEECAQAwPAYJKoZIhvcNAQcBMB0GCWCGSAFlAwQBAgQQ1/z0zerhcrJHRjBlzGzP3IAQc/t0m6vGVhw9l2cYlJ0uAg=="));
      var encrypted = (kwo170n.CmsEncryptedDataElement)info.content.inner;
      Assert.Equal("2.16.840.1.101.3.4.1.2", encrypted.encryptedContentInfo.contentEncryptionAlgorithm.x.R);
      Assert.Equal(16, encrypted.encryptedContentInfo.encryptedContent.t.Length);
    }

    [Fact]
    public void ContentInfoPassesCompressedContentToTheSink()
    {
      var written = new APIServer.Cms.ContentInfo();
      written.contentType.R = "1.2.840.113549.1.9.16.1.9";
      var compressed = new kwo170n.AlgorithmContentSequence();
      compressed.Content.x.R = "1.2.840.113549.1.9.16.3.8";
      compressed.Content.iha.L(false);
      compressed.Data.contentType.R = "1.2.840.113549.1.7.1";
      compressed.Data.content.inner = new kwo170n.OctetString { t = new byte[] { 0x78, 0x9c, 3, 0 } };
      written.content.inner = compressed;
      var sink = new ContentSink();
      var read = new APIServer.Cms.ContentInfo(sink);
      read.u(written.u());
      Assert.Equal("1.2.840.113549.1.9.16.3.8", ((kwo170n.AlgorithmContentSequence)read.content.inner).Content.x.R);
      Assert.Equal(new byte[] { 0x78, 0x9c, 3, 0 }, sink.Bytes.ToArray());
    }

    [Fact]
    public void ContentInfoRejectsAnUnknownContentType()
    {
      var written = new APIServer.Cms.ContentInfo();
      written.contentType.R = "1.2.3.4";
      written.content.inner = new kwo170n.OctetString { t = new byte[] { 1 } };
      var error = Assert.ThrowsAny<Exception>(() => new APIServer.Cms.ContentInfo(new ContentSink()).u(written.u()));
      Assert.Equal(224, kwo170n.CodedException.u(error));
      Assert.Contains("1.2.3.4", error.Message);
    }
  

    [Fact]
    public void Pkcs12FileReadsItsVersionMacAndSafeContents()
    {
      // openssl pkcs12 -export (P-256 key and certificate, password "kwo"): PBES2/AES-256 bags, SHA-256 MAC
      var pfx = new kwo170n.PfxElement();
      pfx.u(Convert.FromBase64String("MIID/AIBAzCCA7IGCSqGSIb3DQEHAaCCA6MEggOfMIIDmzCCAlIGCSqGSIb3DQEHBqCCAkMwggI/AgEAMIICOAYJKoZIhvcNAQcBMFcGCSqGSIb3DQEFDTBKMCkGCSqGSIb3DQEFDDAcBAiQT7MMOQ8C7QICCAAwDAYIKoZIhvcNAgkFADAdBglghkgBZQMEASoEEFG2mKuPKFeJxxZraY4xUG6AggHQkpYj5dIdhYFtzQZ9ZwTVVFTffyvuYFpZpvjy8QPyd+co1KpA7wgINRgs50oGzL+k7Hi4n70jv1Vex9KeiSeuVzwoyZiYneJ2AxY9X258Ho1J1uEMgPZw7c+vWVV0P+HdEVQIm0ORshgPKVgItXJMZgiRLJ2I1l2KANGgERSiBl5UxCnb7UZJ3LTw/MbQK/Q9IgZN0h0JGuyDo8XM+dsaUza03a1xejOBcH3njYrs1TT0qBZhD2Evsi2S90BosjKtW8i+5fBVwCMZaMXKFd3SD+KTVt9TXO8+6pgZI2qYC4gpgCsXlBcrFH53QaGDIA5ET8TTGwfHWMwAMFIK61usm+UCpxA+jM4NzAi26gfom8+hetXHaS+akEixULnmrKESfwM5n/Z2r5fmUDBlYWCkhJJCow7vNjFtCZjvFPL7xZq0tbZr+dZdfmM0SkqczuFIGJAOuNBm13GPRL3xhtGw1klEf2khUDoa74c0mfKh6E6SULL9bmO0+nqY723IfFvhCfFHm+FXT3LZcq/nzawl105+2VLtOwqQ4Mj7M8efokRPwOvQY2qwACId3yzKu1LCfK+bmGcWHqqD7AeJr1aDNlNLJ+LQjPFj9XZoh3P258UwggFBBgkqhkiG9w0BBwGgggEyBIIBLjCCASowggEmBgsqhkiG9w0BDAoBAqCB7zCB7DBXBgkqhkiG9w0BBQ0wSjApBgkqhkiG9w0BBQwwHAQIefDKfVaSst4CAggAMAwGCCqGSIb3DQIJBQAwHQYJYIZIAWUDBAEqBBCiWpYmSVx0E4sVLIvlwu18BIGQhMre7OMk0WIjXnpB5/2m/6fJzKFbdCGXo3mCI2fnYc7g3qgtrcVLQm1ABvjGRciUnqeNqF8LSmLuXd9hwzUKJU0tZE0wLPq7d4TG24wsYGUj/zyX8X4pwmEyI8ft1gqzjv3yz6siGQ2I5EMQtvU1+QckqA+jmhEJrVwKiGoXdV9RaNrphy0bHP/eDyc/n9IjMSUwIwYJKoZIhvcNAQkVMRYEFP2BmXRU/D3xc+GvE6C4ibViVPf7MEEwMTANBglghkgBZQMEAgEFAAQggYTF5nFR4Q0D/1yF7QwOKI8srqOD5hVJ8lOqdVCdMwsECBv/hTRmXxdqAgIIAA=="));
      Assert.Equal(3, pfx.i.H);
      Assert.Equal("2.16.840.1.101.3.4.2.1", pfx.n.F.t.x.R);
      Assert.Equal(8, pfx.n.l.t.Length);
      Assert.Equal(2048, pfx.n.A.H);
      Assert.Equal("1.2.840.113549.1.7.1", pfx.S.contentType.R);
      var safe = new kwo170n.AuthenticatedSafeElement();
      safe.u(((kwo170n.BerElement)pfx.S.content.inner).t);
      Assert.Equal(2, safe.f());
      var certificates = (APIServer.Cms.ContentInfo)safe.L(0);
      Assert.Equal("1.2.840.113549.1.7.6", certificates.contentType.R);
      Assert.Equal("1.2.840.113549.1.5.13", ((kwo170n.CmsEncryptedDataElement)certificates.content.inner).encryptedContentInfo.contentEncryptionAlgorithm.x.R);
      Assert.Equal("1.2.840.113549.1.7.1", ((APIServer.Cms.ContentInfo)safe.L(1)).contentType.R);
    }
  

    // openssl pkcs8 -topk8 -nocrypt of a P-256 key
    private const string Pkcs8EcKey = "MIGHAgEAMBMGByqGSM49AgEGCCqGSM49AwEHBG0wawIBAQQgYO3rtOAVAR3UDV7H6W4pAu4QkR1i6fU6FqUuDL918E2hRANCAAQXdTdYq26gcE8Kv7jkq9UX5Gm+8k/IfgqaHdRKzMfaqHgEapHnAHp/uq7PdnnbJ+LycSVW1HSmNL4ergLMiY6t";

    [Fact]
    public void PrivateKeyInfoReadsAPkcs8KeyAndWritesItBack()
    {
      byte[] der = Convert.FromBase64String(Pkcs8EcKey);
      var key = new kwo170n.PrivateKeyInfoElement();
      key.u(der);
      Assert.Equal(0, key.igv.H);
      Assert.Equal("1.2.840.10045.2.1", key.M.x.R);
      Assert.Equal(109, key.y.t.Length);
      Assert.False(key.N.K());
      Assert.Equal(der, key.u());
    }

    [Fact]
    public void PrivateKeyInfoReadsItsAttributesWhenTheContextTagFollows()
    {
      var written = new kwo170n.PrivateKeyInfoElement();
      written.M.x.R = "1.2.840.113549.1.1.1";
      written.M.iha.L(false);
      written.y.t = new byte[] { 1, 2, 3 };
      var attribute = new kwo170n.AttributeElement();
      attribute.n.R = "2.5.29.15";
      attribute.i.a(new kwo170n.OctetString { t = new byte[] { 7 } });
      written.N.L(true);
      written.N.a(attribute);
      var read = new kwo170n.PrivateKeyInfoElement();
      read.u(written.u());
      Assert.True(read.N.K());
      Assert.Equal("2.5.29.15", ((kwo170n.AttributeElement)read.N.L(0)).n.R);
      Assert.Equal(new byte[] { 1, 2, 3 }, read.y.t);
    }
  

    [Fact]
    public void PublicKeyInfoWritesTheSubjectPublicKeyInfoOfAnEcKey()
    {
      // openssl pkey -pubout of the P-256 key above
      byte[] expected = Convert.FromBase64String("MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEF3U3WKtuoHBPCr+45KvVF+RpvvJPyH4Kmh3USszH2qh4BGqR5wB6f7quz3Z52yfi8nElVtR0pjS+Hq4CzImOrQ==");
      var info = new APIServer.Cms.PublicKeyInfo();
      info.parametersOid = "1.2.840.10045.3.1.7";
      info.publicKey = new byte[66];  // the BIT STRING content: unused-bit count 0, then the point
      Array.Copy(expected, 25, info.publicKey, 0, 66);
      Assert.Equal(expected, info.u());
    }

    [Fact]
    public void ValuePairReadsAnEcdsaSignatureAndWritesItBack()
    {
      // openssl dgst -sha256 -sign with the P-256 key: SEQUENCE { r, s }, s with a leading zero byte
      byte[] der = Convert.FromBase64String("MEUCIA+4iqoT2dWdATBhYdjGu4nKvzehUwfPmoQ9TyYIE98+AiEAvX1nR9hAqMMUv2CV2la8uP4THtRsA4fdBDYmtBe1yUw=");
      var pair = new APIServer.Cms.ValuePairSequence();
      pair.u(der);
      Assert.Equal(32, pair.first.t.Length);
      Assert.Equal(33, pair.second.t.Length);
      Assert.Equal(der, pair.u());
    }
  

    [Fact]
    public void IsaacBytesContinueTheLastWordAcrossCalls()
    {
      int[] seed = { 1, 2, 3, 4, 5 };
      var words = new kwo170n.IsaacByteRandom(seed);
      int first = words.Next(), second = words.Next();
      byte[] whole = new byte[8];
      new kwo170n.IsaacByteRandom(seed).NextBytes(ref whole);
      var split = new kwo170n.IsaacByteRandom(seed);
      byte[] head = new byte[6], tail = new byte[2];
      split.NextBytes(ref head);
      split.NextBytes(ref tail);
      Assert.Equal(new[] { (byte)(first >> 24), (byte)(first >> 16), (byte)(first >> 8), (byte)first,
        (byte)(second >> 24), (byte)(second >> 16), (byte)(second >> 8), (byte)second }, whole);
      Assert.Equal(whole, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(head, tail)));
    }

    [Fact]
    public void IsaacAddSeedChangesTheStream()
    {
      var plain = new kwo170n.IsaacByteRandom(new[] { 7 });
      var seeded = new kwo170n.IsaacByteRandom(new[] { 7 });
      seeded.AddSeed(new byte[] { 1, 2, 3, 4, 5 });
      byte[] a = new byte[16], b = new byte[16];
      plain.NextBytes(ref a);
      seeded.NextBytes(ref b);
      Assert.NotEqual(a, b);
    }

    [Fact]
    public void Rc4ComponentEncryptsTheKnownVectorAndBack()
    {
      // CryptographyProviderService, the component over CipherBlock2048 (algorithm 6, RC4):
      // its Text is the engine's key, KeyBin the input, HashUpdate encrypts, HashInit decrypts.
      var rc4 = new kwo170n.CryptographyProviderService();
      rc4.SetText(System.Text.Encoding.ASCII.GetBytes("Key"));
      rc4.SetKeyBin(System.Text.Encoding.ASCII.GetBytes("Plaintext"));
      rc4.HashUpdate();
      byte[] cipher = rc4.Output();
      Assert.Equal(new byte[] { 0xBB, 0xF3, 0x16, 0xE8, 0xD9, 0x40, 0xAF, 0x0A, 0xD3 }, cipher);
      rc4.SetKeyBin(cipher);
      rc4.HashInit();
      Assert.Equal("Plaintext", System.Text.Encoding.ASCII.GetString(rc4.Output()));
    }

    [Fact]
    public void Rc4ComponentRefusesAnUnknownModeName()
    {
      var rc4 = new kwo170n.CryptographyProviderService();
      var e = Assert.Throws<Asn1Codec.CryptoWrapperException>(() => rc4.SetModeString("XYZ"));
      Assert.Equal("The Enum string value 'XYZ' is invalid.", e.Message);
      rc4.SetModeString("OFB");
      Assert.Equal("OFB", rc4.ModeString());
    }

    [Fact]
    public void Rc4ComponentReadsPaddingNamesInAnyCase()
    {
      var rc4 = new kwo170n.CryptographyProviderService();
      rc4.SetPaddingString("zeros");
      Assert.Equal(kwo170n.CryptographyProviderService.PaddingZeros, rc4.Padding());
      Assert.Equal("ZEROS", rc4.PaddingString());
      var e = Assert.Throws<Asn1Codec.CryptoWrapperException>(() => rc4.SetPaddingString(null));
      Assert.Equal("The Enum string value can't be null.", e.Message);
    }

    [Fact]
    public void Rc4ComponentEncryptsFromAStreamToAStream()
    {
      // TransferTo gives the input stream, TransferFrom the output stream: the same RC4 vector.
      var rc4 = new kwo170n.CryptographyProviderService();
      rc4.SetText(System.Text.Encoding.ASCII.GetBytes("Key"));
      var output = new System.IO.MemoryStream();
      rc4.TransferTo(new System.IO.MemoryStream(System.Text.Encoding.ASCII.GetBytes("Plaintext")));
      rc4.TransferFrom(output);
      rc4.HashUpdate();
      Assert.Equal(new byte[] { 0xBB, 0xF3, 0x16, 0xE8, 0xD9, 0x40, 0xAF, 0x0A, 0xD3 }, output.ToArray());
    }

    [Fact]
    public void ListAssemblyFeedsListsTheScriptsAnAssemblyCarriesWithTheirInfo()
    {
      // An assembly beside melmetro.exe with one script as a resource, made with mcs.
      string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "kwo-feeds-" + Guid.NewGuid().ToString("N"));
      System.IO.Directory.CreateDirectory(dir);
      string dll = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Melmetro.Exe), "kwofeeds.dll");
      try
      {
        System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "hello.mirorel"), "<mirorel:info title=\"Hello feed\" desc=\"Says hello.\"><input name=\"who\"/></mirorel:info>\n<mirorel:push/>\n");
        System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "e.cs"), "class Empty {}");
        var mcs = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mcs", "-target:library -resource:hello.mirorel,hello.mirorel \"-out:" + dll + "\" e.cs") { UseShellExecute = false, WorkingDirectory = dir });
        mcs.WaitForExit();
        var r = Melmetro.Run("mirorelListAssemblyFeeds", "-assembly", "kwofeeds", "-@json");
        Assert.Equal(0, r.code);
        Assert.Contains("\"mirorel:title\":\"Hello feed\"", r.output);
        Assert.Contains("\"mirorel:description\":\"Says hello.\"", r.output);
        Assert.Contains("\"mirorel:url\":\"resource://kwofeeds::hello.mirorel\"", r.output);
      }
      finally
      {
        System.IO.File.Delete(dll);
        System.IO.Directory.Delete(dir, true);
      }
    }

    [Fact]
    public void AuthenticateUserAcceptsTheSitesCredentialsAndRefusesOthers()
    {
      // The shipped site with a user among its forms credentials, served by the xsp4 stand-in.
      string repo = AppDomain.CurrentDomain.BaseDirectory;
      while (!System.IO.File.Exists(System.IO.Path.Combine(repo, "site", "web.config")))
        repo = System.IO.Path.GetDirectoryName(repo.TrimEnd(System.IO.Path.DirectorySeparatorChar));
      string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "kwo-web-" + Guid.NewGuid().ToString("N"));
      System.IO.Directory.CreateDirectory(System.IO.Path.Combine(dir, "bin"));
      System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "web.config"), System.IO.File.ReadAllText(System.IO.Path.Combine(repo, "site", "web.config")).Replace("<authentication mode=\"None\" />",
        "<authentication mode=\"None\"><forms><credentials passwordFormat=\"Clear\"><user name=\"ann\" password=\"pw\" /></credentials></forms></authentication>"));
      foreach (string file in System.IO.Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
        System.IO.File.Copy(file, System.IO.Path.Combine(dir, "bin", System.IO.Path.GetFileName(file)));
      System.IO.File.Copy(Melmetro.Exe, System.IO.Path.Combine(dir, "bin", "melmetro.exe"));
      System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "auth.rsd"), "<mirorel:set attr=\"username\" value=\"[user]\"/><mirorel:set attr=\"password\" value=\"[pw]\"/>\n<mirorel:call op=\"mirorelAuthenticateUser\"/>\n<mirorel:set attr=\"ok\" value=\"yes\"/><mirorel:push/>\n");
      string host = System.IO.Path.Combine(dir, "xsp4.exe");
      System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mcs", "-r:System.Web \"-out:" + host + "\" \"" + System.IO.Path.Combine(repo, "stubs", "xsp4", "xsp4.cs") + "\"") { UseShellExecute = false }).WaitForExit();
      var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      free.Start();
      int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
      free.Stop();
      var server = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "\"" + host + "\" --address 127.0.0.1 --port " + port + " --root \"" + dir + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
      try
      {
        server.StandardOutput.ReadLine();
        Func<string, (int, string)> get = query =>
        {
          var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create("http://127.0.0.1:" + port + "/auth.rsd?" + query + "&@json");
          request.Timeout = 120000;
          try
          {
            using (var response = (System.Net.HttpWebResponse)request.GetResponse())
            using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
              return ((int)response.StatusCode, reader.ReadToEnd());
          }
          catch (System.Net.WebException e) when (e.Response != null)
          {
            using (var reader = new System.IO.StreamReader(e.Response.GetResponseStream()))
              return ((int)((System.Net.HttpWebResponse)e.Response).StatusCode, reader.ReadToEnd());
          }
        };
        // The first request starts the application and its store, as in tests/WebTests.cs.
        get("x=1");
        for (int i = 0; i < 100 && !System.IO.File.Exists(System.IO.Path.Combine(dir, "app_data", "app_logs.db")); i++)
          System.Threading.Thread.Sleep(100);
        System.Threading.Thread.Sleep(1000);
        var good = get("user=ann&pw=pw");
        Assert.True(good.Item1 == 200, good.Item2);
        Assert.Contains("\"ok\":\"yes\"", good.Item2);
        var bad = get("user=ann&pw=wrong");
        Assert.Equal(500, bad.Item1);
        Assert.Contains("User credentials were not validated.", bad.Item2);
      }
      finally
      {
        if (!server.HasExited) server.Kill();
        server.WaitForExit();
        System.IO.Directory.Delete(dir, true);
      }
    }

    [Fact]
    public void ScriptOutputAsSoapCarriesTheScriptsOutputs()
    {
      // The soap writer reads the script's info (its outputs) from the running script's root keyword.
      string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "kwo-soap-" + Guid.NewGuid().ToString("N"));
      System.IO.Directory.CreateDirectory(dir);
      try
      {
        string script = System.IO.Path.Combine(dir, "hello.mirorel");
        System.IO.File.WriteAllText(script, "<mirorel:info title=\"Hello\" desc=\"Says hello.\"><input name=\"who\"/><output name=\"greeting\"/></mirorel:info>\n<mirorel:set attr=\"greeting\" value=\"hi [who]\"/>\n<mirorel:push/>\n");
        var r = Melmetro.Run(script, "-who", "bob", "-@format", "soap");
        Assert.Equal(0, r.code);
        Assert.Contains("<soap:Body><MIRORELCallResponse", r.output);
        Assert.Contains("<Item><greeting>hi bob</greeting></Item>", r.output);
      }
      finally
      {
        System.IO.Directory.Delete(dir, true);
      }
    }
  }
}
