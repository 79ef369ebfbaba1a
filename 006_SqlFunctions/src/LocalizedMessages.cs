/*
 * Translates a fixed set of English error templates into Japanese when the culture equals
 * Localizer.JapaneseCulture, and returns the input unchanged for other cultures or unknown
 * messages. The table is filled once in the constructor, and the shared Instance is what
 * CreateError passes to Localizer.CreateError.
 */
using System;

namespace SqlFunctions {
internal sealed class LocalizedMessages : ITranslator {
	private TypedHashtable<string, string> translations = null;
	protected internal LocalizedMessages() {
		translations = new TypedHashtable<string, string>();
		// Keys must match the English templates character for character, placeholders included;
		// two entries differ only by an apostrophe after {1} and map to the same Japanese text.
		this.translations.Replace("The inputs could not be processed. An invalid attribute name '{0}' was used.", "入力値は処理できませんでした。無効な属性名'{0}'が使用されました。");
		this.translations.Replace("The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.", "操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}");
		this.translations.Replace("The operation {0} expects a single value for the attribute {1}. More than one value was provided.", "操作{0}は、属性{1}のために1つのみの値を必要とします。1つ以上の値が指定されました。");
		this.translations.Replace("The attribute {0} is required by {1}.", "{1}は、属性{0}を必要とします。");
		this.translations.Replace("The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", "操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}");
		this.translations.Replace("At least one attribute matching {0} is required to call the operation {1}.", "操作{1}を呼び出すには、{0}に一致する最低1つの属性が必要です。");
		this.translations.Replace("Trying to access an array as a value. Please use name# to get the count, or name#1 to reference a value.", "値として配列にアクセスしようとしています。カウントを取得するにはname#を使用し、または値を参照するにはname#1を使用してください。");
		this.translations.Replace("Trying to access the value of an attribute that does not exist.", "存在していない属性の値にアクセスしようとしています。");
	}

	string ITranslator.v(string culture, string text) { return Localize(culture, text); }
	public string Localize(string culture, string message) {
		string result = message;
		// culture must not be null, because Equals is called on it.
		bool japanese = culture.Equals(Localizer.JapaneseCulture);
		if (japanese) {
			string translated = this.translations.Get(message);
			bool found = translated != null;
			if (found) {
				result = translated;
			}

		}

		return result;
	}

	public static NamedException CreateError(string category, string message, params object[] args) {
		NamedException error = Localizer.CreateError(Instance, category, message, args);
		return error;
	}

	public static LocalizedMessages Instance = new LocalizedMessages();
	}
}
