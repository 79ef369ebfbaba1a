using System;

namespace Asn1Codec {
  internal sealed class DateTimeFormatter {
    internal DateTimeFormatter()
      : this("") {
    }

    private String pattern = "";

    internal DateTimeFormatter(String pattern) {
      this.pattern = pattern;
    }

    public System.DateTime ParseDateTime(String text) {
      if (ValueHelper.MeasureStringLength<string>(text, 391, 402) != ValueHelper.MeasureStringLength<string>(pattern, 688, 677)) {
        throw new Exception();
      }

      int year = 0;
      int month = 0;
      int day = 0;
      int hour = 0;
      int minute = 0;
      int second = 0;
      int millisecond = 0;
      int index = 0;
      while (index < pattern.Length) {
        char symbol = ColumnVisitor.ReadCharAt<string>(pattern, index, 'ŏ', 'Ġ');
        switch (symbol) {
          case 'y':
            year = year * 10 + IntParser.A<string>(ColumnVisitor.ConcatToString<object, object>("", ColumnVisitor.ReadCharAt<string>(text, index, 'ɧ', 'Ȉ'), 786, 862), 'ͤ', 859);
            break;
          case 'M':
            month = month * 10 + IntParser.A<string>(ColumnVisitor.ConcatToString<object, object>("", ColumnVisitor.ReadCharAt<string>(text, index, 'Ħ', 'ŉ'), 982, 922), 'ˤ', 731);
            break;
          case 'd':
            day = day * 10 + IntParser.A<string>(ColumnVisitor.ConcatToString<object, object>("", ColumnVisitor.ReadCharAt<string>(text, index, 'Û', '´'), 594, 542), '{', 68);
            break;
          case 'H':
            hour = hour * 10 + IntParser.A<string>(ColumnVisitor.ConcatToString<object, object>("", ColumnVisitor.ReadCharAt<string>(text, index, 'Ǐ', 'Ơ'), 506, 438), 'Ń', 380);
            break;
          case 'm':
            minute = minute * 10 + IntParser.A<string>(ColumnVisitor.ConcatToString<object, object>("", ColumnVisitor.ReadCharAt<string>(text, index, 'ù', '\u0096'), 746, 678), 'Ǻ', 453);
            break;
          case 's':
            second = second * 10 + int.Parse("" + text[index]);
            break;
          case 'S':
            millisecond = millisecond * 10 + int.Parse("" + text[index]);
            break;
        }

        index++;
      }

      return new System.DateTime(year, month, day, hour, minute, second, millisecond);
    }

    public void SetPattern(String pattern) {
      this.pattern = pattern;
    }

    public String Format(DateTime value) {
      return string.Format("{0:" + ByteTransforms.DecodeString<string>(pattern, 'S', 'f', 348, 'Ś') + "}", value);
    }
  }
}
