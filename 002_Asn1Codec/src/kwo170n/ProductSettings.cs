/*
 * Serves string settings per product: the static constructor registers one empty nn<string,
 * string> in settingsByProduct under a key made from "APIServer", and ForProduct gives a new
 * instance the registered entry for its key when one exists, or leaves it with the empty values
 * from the field initializer. GetValue, HasValue and GetKeys read only that instance's values;
 * CreateDefault builds an unrelated script item.
 */
using System.Collections;

namespace kwo170n
{
  internal class ProductSettings
  {
    private static nn<string, nn<string, string>> settingsByProduct;
    private nn<string, string> values = new nn<string, string>();

    private ProductSettings()
    {
    }

    /// <summary>
    /// Runs once, before the first static access or instance creation, so settingsByProduct is
    /// filled before ForProduct reads it.
    /// </summary>
    static ProductSettings()
    {
      settingsByProduct = new nn<string, nn<string, string>>();
      nn<string, string> defaults = new nn<string, string>();
      settingsByProduct.t(ResultColumn.F<string>("APIServer", 933, 'Θ'), defaults);
    }

    /// <summary>
    /// Returns null both when MemoryStreamWrapper.R returns true for name and when OrdinalKeyList.b
    /// does not find the derived key, so null never tells which; HasValue rests on this null.
    /// </summary>
    public string GetValue(string name)
    {
      if (MemoryStreamWrapper.R<string>(name, 737, 701))
        return null;
      string key = ResultColumn.F<string>(name, 766, '˃');
      if (!OrdinalKeyList.b<object, Hashtable>(this.values, key, 258, 'Ć'))
        return null;
      return this.values.e(key);
    }

    public bool HasValue(string name)
    {
      return this.GetValue(name) != null;
    }

    /// <summary>
    /// The array is sized from values.K() before enumeration and filled by index, so the enumerator
    /// must yield no more items than that count.
    /// </summary>
    public string[] GetKeys()
    {
      a enumerator = (a) this.values.c();
      string[] keys = new string[this.values.K()];
      int index = 0;
      while (enumerator.l())
        keys[index++] = (string) enumerator.A();
      return keys;
    }

    public static ProductSettings GetDefault()
    {
      return ProductSettings.ForProduct("APIServer");
    }

    public static ProductSettings ForProduct(string product)
    {
      string key = ResultColumn.F<string>(product, 28, '!');
      ProductSettings settings = new ProductSettings();
      // When the key is not found, settings keeps its own empty values from the field initializer,
      // not null.
      if (OrdinalKeyList.b<object, Hashtable>(ProductSettings.settingsByProduct, key, 999, 'ϣ'))
        settings.values = ProductSettings.settingsByProduct.e(key);
      return settings;
    }

    public static IScriptItem CreateDefault()
    {
      nnQ result = new nnQ(new IFeedElement());
      result.L(true);
      // The as cast yields null instead of throwing if nnQ does not implement IScriptItem.
      return result as IScriptItem;
    }
  }
}
