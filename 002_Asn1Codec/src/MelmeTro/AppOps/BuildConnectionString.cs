/*
 * Builds a connection string from the attributes of the request's input item. When both DriverName
 * and DriverClass are given, the matching registered driver formats every input attribute as a
 * driver property with the chosen password handling. Otherwise each attribute is appended as a
 * name and value pair through CipherWriter. The result is returned as the single ConnectionString
 * output.
 */
using System;
using Asn1Codec;

namespace MelmeTro.AppOps
{
  /// <summary>
  /// Applicatition operation to build connection string from an item.
  /// In the itemn, driver name and driver properties are mandatory and others are optional.
  /// </summary>
  public partial class BuildConnectionString : MIRORELOperation
  {
    /// <summary>
    /// Service information.
    /// </summary>
    /// <returns>Service information.</returns>
    public string Info()
    {
      return "<mirorel:info desc='Build connection string.'>" +
          "<input name=DriverName            desc='The driver name.'/>" +
          "<input name=DriverType            desc='The driver type.' values='JDBC,ADONET,ODBC'/>" +
          "<input name=DriverClass           desc='The driver class.'/>" +
          "<input name=ConnectionStringType  desc='The connection string type.'/>" +
          "<input name=PasswordType          desc='The password type.' values='Encrypt,Mask,Raw'/>" +
          "<input name='*'                   desc='The connection string options.' />" +
          "<output name='ConnectionString'   desc='The connection string.' />" +
          "</mirorel:info>";
    }

    /// <summary>
    /// Execute the request.
    /// </summary>
    /// <param name="context">Request context.</param>
    public void Exec(MIRORELContext context)
    {
      try
      {
        object driverName = context.GetInput("DriverName");
        // DriverType is parsed into the numeric type used both for the driver lookup and for the
        // error message.
        int driverType = DriverInfo.ParseDriverType(context.GetInput("DriverType"));
        object driverClass = context.GetInput("DriverClass");

        // Both name and class must be non-empty to use a driver; if either is missing, the generic
        // branch below is taken.
        if (!StringUtil.IsNullOrEmpty((string)driverName) && !StringUtil.IsNullOrEmpty((string)driverClass))
        {
          DriverInfo driver = DriverInfo.FindDriver((string)driverName, driverType, (string)driverClass);
          if (driver != null)
          {
            // All attributes are copied, including DriverName, DriverClass and the other control
            // inputs, so the driver receives the full input item.
            string[] attrs = context.GetInputItem().ListAttrs();
            TypedHashtable<string, string> driverProperties = new TypedHashtable<string, string>();
            for (int i = 0; i < attrs.Length; i++)
            {
              object attr = context.GetInput(attrs[i]);
              driverProperties.Put(attrs[i], (string)attr);
            }

            // Mask gives 2 and Raw gives 1, ignoring case; any other value, including Encrypt or
            // no value at all, keeps 4.
            int passwordType = 4;
            object passwordTypeStr = context.GetInput("PasswordType");
            if (StringUtil.EqualsIgnoreCase((string)passwordTypeStr, "Mask"))
            {
              passwordType = 2;
            }
            else if (StringUtil.EqualsIgnoreCase((string)passwordTypeStr, "Raw"))
            {
              passwordType = 1;
            }

            // ConnectionStringType is passed through as read, with null as the second argument.
            context.SetOutput("ConnectionString", driver.BuildConnectionString(driverProperties, null, passwordType, context.GetInput("ConnectionStringType")));
          }
          else
          {
            // Thrown inside the try, so the catch below rewraps it under the BuildConnectionString
            // name.
            throw new MIRORELException("GetDriverInfo", "Can't find the " + DriverInfo.DriverTypeName(driverType) + " driverInfo for [DriverName=" + (string)driverName + ", DriverClass=" + (string)driverClass + "].");
          }
        }
        else
        {
          string[] attrs = context.GetInputItem().ListAttrs();
          // Without a driver, attributes are appended in the order ListAttrs returns them.
          CipherWriter conn = new CipherWriter();
          for (int i = 0; i < attrs.Length; i++)
          {
            object attr = context.GetInput(attrs[i]);
            conn.Append(attrs[i], (string)attr);
          }
          context.SetOutput("ConnectionString", conn.Build());
        }
        // The item is pushed only on success; an exception skips it.
        context.PushItem();
      }
      catch (Exception e)
      {
        // All errors, including a missing driver, are rethrown as MIRORELException under this
        // operation's name.
        throw new MIRORELException("BuildConnectionString", StringUtil.GetErrorMessage(e), e);
      }
    }
  }
}
