using System;
using System.IO;
using System.Collections;
using System.Globalization;
using System.Xml;
namespace SqlFunctions{internal
 class CurrencyFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | currency([integer_count])]' desc='Returns the numeric value formatted as currency.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='count' desc='The optional number specifying how many places to the right of the decimal are displayed. The default is 2.' default='2'/><output desc='The original value, formatted as currency.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){int digits=2;double number;System.Globalization.NumberFormatInfo format;string result;bool skip=args==null||!(args.Length>0);if(!skip)
 {digits=Utilities.ParseInt(args[0],2);}number=Utilities.ParseDouble(value,0.0);format=new System.Globalization.CultureInfo("en-US",false).NumberFormat;skip=digits<0;if(!skip)
 {format.CurrencyDecimalDigits=digits;}result=number.ToString("C",format);return result;}public
 CurrencyFormatter(){}}internal
 class CurrentDateFormatter:ExtendedFormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | "+Utilities.GetTypeName(this).ToLower()+"([outputformat])]' desc='Returns the current system date and time in the format specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The current system date formatted as specified.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){string result=DateValue.CreateNow().Format(args!=null&&args.Length>0?args[0]:null);return result;}public
 CurrentDateFormatter(){}}internal
 class CurrentDateFormatterAlias:CurrentDateFormatter{public
 CurrentDateFormatterAlias(){}}internal
 class DateAddFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | "+Utilities.GetTypeName(this)+"([interval][, integer_value][, outputformat][, inputformat])]' desc='Returns a string value of the datetime that results from adding the specified number interval (a signed integer) to the specified date part of the date.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='interval' desc='The optional interval you want to add.  Specify year, month, day, hour, minute, second, or millisecond.' default='Minute' values='Year,Month,Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional number of intervals you want to add. Can either be positive for dates in the future or negative for dates in the past.' default='1'/><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d(short date pattern), D(long date pattern), f(long date/short time pattern), F(long date/time pattern), g(general short date/time pattern), G(general short date/long time pattern), r or R(RFC1123 pattern), s(sortable date/time pattern), t(short time pattern), T(long time pattern), file(Windows file time), MM/dd/yy, etc.' /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='String representation of the modified date and time.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){string interval;int amount;string outputFormat,inputFormat;DateValue date;string result;try
 {interval="Minute";amount=1;outputFormat=null;inputFormat=null;bool skip=args==null;if(!skip)
 {skip=args.Length<=0;if(!skip)
 {interval=Utilities.ValueOrDefault(args[0],"Minute");}skip=args.Length<=1;if(!skip)
 {amount=Utilities.ParseInt(args[1],1);}skip=args.Length<=2;if(!skip)
 {outputFormat=args[2];}skip=args.Length<=3;if(!skip)
 {inputFormat=args[3];}skip=!Utilities.IsNullOrEmpty(outputFormat);if(!skip)
 {outputFormat=inputFormat;}}date=Utilities.ParseConfigValue(value,DateValue.CreateNow(),inputFormat);interval=interval.ToLower();skip=!interval.Equals("year");if(!skip)
 {date.AddYears(amount);}else
 {skip=!interval.Equals("month");if(!skip)
 {date.AddMonths(amount);}else
 {skip=!interval.Equals("day");if(!skip)
 {date.AddDays(amount);}else
 {skip=!interval.Equals("hour");if(!skip)
 {date.AddHours(amount);}else
 {skip=!interval.Equals("minute");if(!skip)
 {date.AddMinutes(amount);}else
 {skip=!interval.Equals("second");if(!skip)
 {date.AddSeconds(amount);}else
 {skip=!interval.Equals("millisecond");if(!skip)
 {date.AddMilliseconds(amount);}else
 {throw new NamedException(Utilities.GetTypeName(this),"Wrong interval specified.");}}}}}}}result=date.Format(outputFormat);}catch(System.Exception ex)
 {throw new NamedException(Utilities.GetTypeName(this),Utilities.GetMessage(ex));}return result;}public
 DateAddFormatter(){}}internal
 class DateDiffFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | "+Utilities.GetTypeName(this)+"([interval][, value][, inputformat])]' desc='Returns the difference (in units specified by the first parameter) between now and the date specified by the second parameter.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='interval' desc='The optional interval you want the result in. Specify day, hour, minute, second, or millisecond.' default='Minute' values='Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional string representation of the date to compare with attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The difference between the two dates.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){string interval,inputFormat;DateValue other;int unit;DateValue date;string result;try
 {interval="Minute";inputFormat=null;other=DateValue.CreateNow();bool skip=args==null;if(!skip)
 {skip=args.Length<=0;if(!skip)
 {interval=Utilities.ValueOrDefault(args[0],"Minute");}skip=args.Length<=2;if(!skip)
 {inputFormat=args[2];}skip=args.Length<=1;if(!skip)
 {other=DateValue.ParseExact(args[1],inputFormat);}}interval=interval.ToLower();unit=-1;skip=!interval.Equals("day");if(!skip)
 {unit=0;}else
 {skip=!interval.Equals("hour");if(!skip)
 {unit=1;}else
 {skip=!interval.Equals("minute");if(!skip)
 {unit=2;}else
 {skip=!interval.Equals("second");if(!skip)
 {unit=3;}else
 {skip=!interval.Equals("millisecond");if(!skip)
 {unit=4;}}}}}date=Utilities.ParseConfigValue(value,DateValue.CreateNow(),inputFormat);result=Utilities.LongToString(date.DifferenceIn(other,unit));}catch(System.Exception ex)
 {throw new NamedException(Utilities.GetTypeName(this),Utilities.GetMessage(ex));}return result;}public
 DateDiffFormatter(){}}internal
 class DayOfMonthFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | "+Utilities.GetTypeName(this)+"([inputformat])]' desc='Returns the day component, expressed as a value between 1 and 31, of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the month.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){string inputFormat;DateValue date;string result;try
 {inputFormat=null;bool skip=args==null||!(args.Length>0);if(!skip)
 {inputFormat=args[0];}date=Utilities.ParseConfigValue(value,DateValue.CreateNow(),inputFormat);result=Utilities.IntToString(date.Day());}catch(System.Exception ex)
 {throw new NamedException(Utilities.GetTypeName(this),Utilities.GetMessage(ex));}return result;}public
 DayOfMonthFormatter(){}}internal
 class DayOfWeekFormatter2:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | "+Utilities.GetTypeName(this)+"([inputformat])]' desc='Returns the day of week for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The day of the week.' /></mirorel:info>";return description;}public
 override string Format(string value,string[] args){string inputFormat;DateValue date;int dayIndex;string result;try
 {inputFormat=null;bool skip=args==null||!(args.Length>0);if(!skip)
 {inputFormat=args[0];}date=Utilities.ParseConfigValue(value,DateValue.CreateNow(),inputFormat);dayIndex=date.DayOfWeekNumber()-1;skip=dayIndex>=0;if(!skip)
 {dayIndex=6;}switch(dayIndex){case 0:result="Monday";break;case 1:result="Tuesday";break;case 2:result="Wednesday";break;case 3:result="Thursday";break;case 4:result="Friday";break;case 5:result="Saturday";break;case 6:result="Sunday";break;default:throw new NamedException(Utilities.GetTypeName(this),"Unknown day of week.");}}catch(System.Exception ex){throw new NamedException(Utilities.GetTypeName(this),Utilities.GetMessage(ex));}return result;}public
 DayOfWeekFormatter2(){}}internal
 class DayOfYearFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | "+Utilities.GetTypeName(this)+"([inputformat])]' desc='Returns the day of year expressed as a value between 1 and 366 for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the year.' /></mirorel:info>";return description;}public
 override string Format(string value,string[] args){string inputFormat;DateValue date;string result;try
 {inputFormat=null;bool skip=args==null||!(args.Length>0);if(!skip)
 {inputFormat=args[0];}date=Utilities.ParseConfigValue(value,DateValue.CreateNow(),inputFormat);result=Utilities.IntToString(date.DayOfYear());}catch(System.Exception ex)
 {throw new NamedException(Utilities.GetTypeName(this),Utilities.GetMessage(ex));}return result;}public
 DayOfYearFormatter(){}}internal
 class DecimalFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | decimal([integer_count])]' desc='Returns the numeric value formatted as a decimal number.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed. Default is 2.' default='2'/><output desc='The original value formated as decimal.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){int digits=2;double number;System.Globalization.NumberFormatInfo format;string result;bool skip=args==null||!(args.Length>0);if(!skip)
 {digits=Utilities.ParseInt(args[0],2);}number=Utilities.ParseDouble(value,0.0);format=new System.Globalization.CultureInfo("en-US",false).NumberFormat;skip=digits<0;if(!skip)
 {format.NumberDecimalDigits=digits;}result=number.ToString("N",format);return result;}public
 DecimalFormatter(){}}internal
 class DefaultValueFormatter:ExtendedFormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | def([notexists][, exists])]' desc='Checks for the existence of an attribute and returns the specified parameter value if it does not.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='notexists'    desc='The optional value to return if the attribute value does not exist.' default=''/><input name='exists' desc='The optional value to return if the original attribute exists. If not specified, the original value of the attribute is returned.'/><output desc='Returns the first parameter if the attribute does not exist, the second parameter if it does.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){string existsValue=args.Length<2?value:args[1];string result;bool exists=!(value==null);if(!exists)
 {result=args.Length<1?"":args[0];}else
 {result=existsValue;}return result;}public
 DefaultValueFormatter(){}}internal
 class DirectoryNameFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | "+Utilities.GetTypeName(this)+"()]' desc='Returns the directory name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The directory name.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){int index;string directory,result;bool skip=!Utilities.IsNullOrEmpty(value);if(!skip)
 {result="";}else
 {try
 {result=Utilities.GetParentDirectory(value);}catch(System.Exception)
 {index=System.Math.Max(value.LastIndexOf("\\"),value.LastIndexOf("/"));directory=value;skip=index<0;if(!skip)
 {directory=StringUtil.Substring(value,0,index);}skip=!directory.Equals("..")&&!directory.Equals(".");if(!skip)
 {result="";}else
 {result=directory;}}}return result;}public
 DirectoryNameFormatter(){}}internal
 class DirectoryNameFormatterAlias:DirectoryNameFormatter{public
 DirectoryNameFormatterAlias(){}}internal
 class DirectoryExistsFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | direxists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the directory exists, false (or ifnotexist) otherwise.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><input name='ifexist' desc='The optional value returned if the directory exists.' default= 'true' /><input name='ifnotexist' desc='The optional value returned if the directory does not exist.' default= 'false' /><output desc='The string true/false or ifexist/ifnotexist as described.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){string ifExists=args!=null&&args.Length>0?args[0]:"true";string ifNotExists=args!=null&&args.Length>1?args[1]:"false";string result;bool missing=Utilities.IsNullOrEmpty(value)||!Utilities.IsDirectory(value)||!Utilities.FileExists(value);if(!missing)
 {result=ifExists;}else{result=ifNotExists;}return result;}public
 DirectoryExistsFormatter(){}}internal
 class DivideFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | "+Utilities.GetTypeName(this)+"([value])]' desc='Returns the result of dividing the numeric attribute value by the specified value of the parameter.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='value' desc='The optional numeric value to divide the numeric attribute value by. Default is 2.' default='2'/><output desc='The results of dividing the numeric attribute value with the specified parameter value.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){double dividend=Utilities.ParseDouble(value,0.0);double divisor=2.0;string result;bool skip=args==null||!(args.Length>0);if(!skip)
 {divisor=Utilities.ParseDouble(args[0],2.0);}result=Utilities.DoubleToString(dividend/divisor);return result;}public
 DivideFormatter(){}}internal
 class DivideFormatterAlias:DivideFormatter{public
 DivideFormatterAlias(){}}internal
 class EmptyFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | empty(value)]' desc='Returns the specified value if the attribute value is empty, otherwise the original attribute value.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='value'      desc='The value that will be used if the attribute is empty.' required='true' /><output desc='The result of the empty comparison.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){string result;bool ok=args.Length>=1;if(!ok)
 {throw new NamedException(Utilities.GetTypeName(this),"You must set one parameter.");}ok=value.Length>0;if(!ok)
 {result=args[0];}else{result=value;}return result;}public
 EmptyFormatter(){}}internal
 class EndsWithFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | endswith(substring[, iftrue][, iffalse])]' desc='Determines whether the attribute value ends with the specified parameter. Returns true (or iftrue) if the attribute ends with the value and false (or iffalse) if not.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='substring' desc='The string expected at the end.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value ends with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not end with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){string ifTrue,ifFalse,result;bool ok=args.Length>=1;if(!ok)
 {throw new NamedException(Utilities.GetTypeName(this),"You must set at least one parameter.");}ifTrue=args!=null&&args.Length>1?args[1]:"true";ifFalse=args!=null&&args.Length>2?args[2]:"false";result=value.EndsWith(args[0])?ifTrue:ifFalse;return result;}public
 EndsWithFormatter(){}}internal
 class EqualsFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | "+Utilities.GetTypeName(this)+"(value[, ifequals][, ifnotequals])]' desc='Compares the attribute value with the first parameter value and returns true (or ifequals) if they are equal and false (or ifnotequals) if they are not.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='value' desc='The string to compare with the attribute value.' required='true' /><input name='ifequals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'true' /><input name='ifnotequals' desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'false' /><output desc='The string true/false or equals/notequals as described.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){string ifEquals="true";string ifNotEquals="false";string result;bool skip=args.Length>=1;if(!skip)
 {throw new NamedException(Utilities.GetTypeName(this),"You must set at least one parameter.");}skip=args.Length<=1;if(!skip)
 {ifEquals=args[1];}skip=args.Length<=2;if(!skip)
 {ifNotEquals=args[2];}result=value.Equals(args[0])?ifEquals:ifNotEquals;return result;}public
 EqualsFormatter(){}}internal
 class EscapeCharacterFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | escapecharacter(toescape, escapewith)]' desc='Escapes toescape with escapewith.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='toescape' desc='The character to escape.' required='true' /><input name='escapewith' desc='The character to escape the character.' required='true' /><output desc='The escaped string.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){string escaped;char toEscape,escapeWith;int index;string result;bool flag=args.Length>=2;if(!flag)
 {throw new NamedException(Utilities.GetTypeName(this),"You passed an incorrect number of arguments to "+Utilities.GetTypeName(this));}flag=args[0].Length>0&&args[1].Length>0;if(!flag)
 {throw new NamedException(Utilities.GetTypeName(this),"You passed incorrect arguments to "+Utilities.GetTypeName(this));}escaped="";toEscape=args[0][0];escapeWith=args[1][0];index=0;while(index<value.Length)
 {flag=!(value[index]==toEscape);if(!flag)
 {flag=index+1>=value.Length;if(!flag)
 {flag=value[index+1]==toEscape;if(!flag)
 {escaped=string.Concat((object)escaped,(object)escapeWith);escaped=string.Concat((object)escaped,(object)value[index]);}else
 {escaped=string.Concat((object)escaped,(object)value[index]);index++;}}else
 {escaped=string.Concat((object)escaped,(object)escapeWith);escaped=string.Concat((object)escaped,(object)value[index]);}}else
 {escaped=string.Concat((object)escaped,(object)value[index]);}index++;}result=escaped;return result;}public
 EscapeCharacterFormatter(){}}internal
 class ExtendTabsFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | extendtabs([integer_width])]' desc='Replaces all tab characters found in the attribute value with spaces. If the tab size specified by the parameter is not given, a default tab size of 8 characters is used.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='width' desc='The optional tab width, defaults to 8 if not specified.' default='8' /><output desc='The original string value with tabs replaced by space characters.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){int width=8;string spaces;int count;string result;bool skip=args==null||!(args.Length>0);if(!skip)
 {width=Utilities.ParseInt(args[0],8);}spaces="";count=0;while(count<width)
 {spaces+=" ";count++;}result=value.Replace("\t",spaces);return result;}public
 ExtendTabsFormatter(){}}internal
 class ExpressionFormatter:RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | expr(expression)]' desc='Evaluates the mathematical expression.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='expression' desc='The expression.'/><output desc='The value of the expression.'/></mirorel:info>";return description;}public
 string Format(string[] values,string[] args){string expression,message;int count;string result;bool flag=args.Length>=1;if(!flag)
 {throw new NamedException(Utilities.GetTypeName(this),"You must set one parameter.");}expression=args[0];flag=!Utilities.IsNullOrEmpty(expression);if(!flag)
 {result=expression;}else
 {try
 {result=Expression2.Parse(expression).EvaluateToString(null);}catch(ExpressionException ex)
 {message="Invalid expression syntax.";flag=ex.GetErrorPosition()<=0;if(!flag)
 {message=message+Utilities.NewLine+expression+Utilities.NewLine;count=0;while(count<ex.GetErrorPosition()-1)
 {message+=" ";count++;}message+="^";}throw new LocalizedFailure(message);}}return result;}public
 ExpressionFormatter(){}}internal
 class FileCreationTimeFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | "+Utilities.GetTypeName(this)+"()]' desc='Returns the creation time of the file represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The creation time of a file.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){DateValue date;System.IO.FileInfo file;string result;bool skip=!Utilities.IsNullOrEmpty(value);if(!skip)
 {result="";}else
 {file=new System.IO.FileInfo(value);date=new DateValue(file.CreationTime);result=date.Format("s");}return result;}public
 FileCreationTimeFormatter(){}}internal
 class FileCreationTimeFormatterAlias:FileCreationTimeFormatter{public
 FileCreationTimeFormatterAlias(){}}internal
 class FileExistsFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | fileexists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the file exists, false (or ifnotexist) otherwise.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><input name='ifexist' desc='The optional value returned if the file exists.' default= 'true' /><input name='ifnotexist' desc='The optional value returned if the file does not exist.' default= 'false' /><output desc='The string true/false or ifexist/ifnotexist as described.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){string ifExists=args!=null&&args.Length>0?args[0]:"true";string ifNotExists=args!=null&&args.Length>1?args[1]:"false";string result;bool missing=Utilities.IsNullOrEmpty(value)||!Utilities.FileExists(value);if(!missing)
 {result=ifExists;}else{result=ifNotExists;}return result;}public
 FileExistsFormatter(){}}internal
 class FileExtensionFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | "+Utilities.GetTypeName(this)+"()]' desc='Returns the file extension from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc=\"\"The extension of the file; i.e., '.htm'.\"\"/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){string result;bool skip=!Utilities.IsNullOrEmpty(value);if(!skip)
 {result="";}else
 {result=System.IO.Path.GetExtension(value);}return result;}public
 FileExtensionFormatter(){}}internal
 class FileExtensionFormatterAlias:FileExtensionFormatter{public
 FileExtensionFormatterAlias(){}}internal
 class FileModifiedTimeFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | "+Utilities.GetTypeName(this)+"()]' desc='Returns the last modification time of the file represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The last modification time of a file.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){DateValue date;System.IO.FileInfo file;string result;bool skip=!Utilities.IsNullOrEmpty(value);if(!skip)
 {result="";}else
 {file=new System.IO.FileInfo(value);date=new DateValue(file.LastWriteTime);result=date.Format("s");}return result;}public
 FileModifiedTimeFormatter(){}}internal
 class FileModifiedTimeFormatterAlias:FileModifiedTimeFormatter{public
 FileModifiedTimeFormatterAlias(){}}internal
 class FileNameFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | "+Utilities.GetTypeName(this)+"()]' desc='Returns the file name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The name of the file including the file extension.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){string result;bool isFile=!Utilities.IsNullOrEmpty(value)&&!Utilities.IsDirectory(value);if(!isFile)
 {result="";}else
 {result=System.IO.Path.GetFileName(value);}return result;}public
 FileNameFormatter(){}}internal
 class FileNameFormatterAlias:FileNameFormatter{public
 FileNameFormatterAlias(){}}internal
 class FileSizeFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | "+Utilities.GetTypeName(this)+"()]' desc='Returns the file size from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The size of the file.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){System.IO.FileInfo file;string result;bool skip=!Utilities.IsNullOrEmpty(value);if(!skip)
 {result="";}else
 {file=new System.IO.FileInfo(value);result=""+file.Length;}return result;}public
 FileSizeFormatter(){}}internal
 class FileSizeFormatterAlias:FileSizeFormatter{public
 FileSizeFormatterAlias(){}}internal
 class FileTimeFormatter2:ExtendedFormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | "+Utilities.GetTypeName(this).ToLower()+"()]' desc='Returns the date and time for the current system file time.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><output desc='Current system file time expressed as a date and time.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){string result=DateValue.CreateNow().Format("file");return result;}public
 FileTimeFormatter2(){}}internal
 class IndexOfFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | "+Utilities.GetTypeName(this)+"(substring[, integer_startindex]) ]' desc='Returns the lowest zero-based index at which the substring is found in the attribute value.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='substring' desc='The string to search for in the attribute value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' default='0' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){int startIndex;string result;bool ok=args.Length>=1;if(!ok)
 {throw new NamedException(Utilities.GetTypeName(this),"You must set at least one parameter.");}startIndex=args.Length>1?Utilities.ParseInt(args[1],0):0;startIndex=System.Math.Min(startIndex,value.Length-1);startIndex=System.Math.Max(startIndex,0);result=Utilities.IntToString(value.IndexOf(args[0],startIndex));return result;}public
 IndexOfFormatter(){}}internal
 class IndexOfFormatterAlias:IndexOfFormatter{public
 IndexOfFormatterAlias(){}}internal
 class XPathFlattenFormatter:ExtendedFormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | "+Utilities.GetTypeName(this)+"(xpath[, separator])]' desc='Uses the XPath to flatten an XML string. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'><input name='xpath' desc='The XPath used to select the nodes. The value of the nodes selected is output in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. Default is a comma (,).' default=','/><output desc='Result of adding the specified parameter value to the attribute value.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){ObjectList values=new ObjectList();string separator=",";System.Xml.XmlDocument document;System.Xml.XmlNode root;System.Xml.XmlNodeList nodes;System.Xml.XmlNode node;ObjectList rows;string csv,result;bool skip=Utilities.IsNullOrEmpty(value)||!(args.Length>0);if(!skip)
 {skip=args.Length<=1;if(!skip)
 {separator=args[1];}try
 {document=new System.Xml.XmlDocument();document.XmlResolver=null;document.LoadXml(value);root=document.DocumentElement;nodes=root.SelectNodes(args[0]);IEnumerator enumerator=nodes.GetEnumerator();try
 {while(enumerator.MoveNext())
 {node=(System.Xml.XmlNode)enumerator.Current;values.Add((object)node.InnerText);}}finally
 {IDisposable disposable=(object)enumerator as System.IDisposable;skip=disposable==null;if(!skip)
 {disposable.Dispose();}}}catch(System.Exception ex)
 {throw new LocalizedFailure(Utilities.GetMessage(ex)+" For xpath = "+args[0]);}}rows=new ObjectList();rows.Add((object)values);csv=Utilities.ToCsv(rows,separator,false);result=csv;return result;}public
 XPathFlattenFormatter(){}}internal
 class FloorFormatter:FormatterBase,RssFormatterBase{public
 string Info(){string description="<mirorel:info title='[rss:attr | "+Utilities.GetTypeName(this)+"()]' desc='Returns the largest integer less than or equal to the numeric attribute value.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><output desc='The largest integer greater than or equal to the specified attribute value.'/></mirorel:info>";return description;}public
 override string Format(string value,string[] args){string result=Utilities.DoubleToString(System.Math.Floor(Utilities.ParseDouble(value,0.0)));return result;}public
 FloorFormatter(){}}}
