/*
 * Describes database drivers of three kinds (JDBC, ADO.NET, ODBC) and converts between a map of
 * named connection properties and a connection string for each. An instance holds a driver's name,
 * type, default class and ordered property list. GetConnectionString writes the map out through
 * OnBuildConnectionString, and ParseURL reads a string back through OnParseConnectionString; both
 * are framed by the URL prefix and suffix. The static half keeps process-wide caches keyed by
 * name, type and class. Initialize fills them once with built-in entries and, when dynamic
 * providers are enabled, with installed ADO.NET factories and ODBC data sources.
 * RegisterDriverInfo, GetDriverInfo and ConfigureDriver share those caches under _syncLoadHelper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Microsoft.Win32;

namespace kwo170n
{
    //
    // 驱动程序信息
    //
    public abstract class EvX
    {
        //
        // 驱动程序类型
        //
        public const int CONST_DRIVER_TYPE_JDBC = 0x1;          // JDBC驱动程序类型
        /// <summary>
        /// The type values are distinct bits (1, 2, 4), and CONST_DRIVER_TYPE_DEFAULT equals the
        /// ADO.NET value. GetDriverType(String) and GetDriverTypeText also fall back to ADO.NET for
        /// anything they do not recognise.
        /// </summary>
        public const int CONST_DRIVER_TYPE_ADONET = 0x2;        // ADO.NET驱动程序类型
        public const int CONST_DRIVER_TYPE_ODBC = 0x4;          // ODBC驱动程序类型
        public const int CONST_DRIVER_TYPE_DEFAULT = 0x2;       // 默认驱动程序类型

        //
        // 密码掩饰模式
        //
        public const int CONST_PASSWORD_MASK_MODE_NONE = 0x1;   // 无
        /// <summary>
        /// MaskSensitive and UnMaskSensitive compare the mode with ==, so only one exact mode value
        /// is acted on at a time. NONE and any value other than MASK or ENCRYPT leave the text as
        /// it is.
        /// </summary>
        public const int CONST_PASSWORD_MASK_MODE_MASK = 0x2;   // 掩饰
        public const int CONST_PASSWORD_MASK_MODE_ENCRYPT = 0x4; // 加密

        //
        // 掩饰的密码
        //
        public const String CONST_MASK_TEXT = "******";        // 掩饰的密码

        //
        // 公共指标
        //
        public const String CONST_USER = "User";                // 用户
        public const String CONST_PASSWORD = "Password";        // 口令
        public const String CONST_RTK = "RTK";                  // 运行时许可

        /// <summary>
        /// CONST_OTHER names the catch-all property. The dynamic parser gathers Other tokens and
        /// unmatched tokens under CONST_OTHER_KEY, and the URL-format template includes a property
        /// whose o equals it even when b is not set.
        /// </summary>
        public const String CONST_OTHER = "Other";              // 其它连接属性

        public const String CONST_CONNECTION_STRING_TYPE = "connectionstringtype"; // 连接字符串类型

        //
        // 固定参数
        //
        private const String CONST_CDATA_PREFIX = "CData ";     // ADO.NET驱动程序名字的前缀
        /// <summary>
        /// The combined extra-properties text lives under key prefix + CONST_OTHER_KEY. Single
        /// extra properties live under key prefix + CONST_OTHER_PREFIX + their own name; for
        /// example, an empty key prefix and the name Timeout give "other:Timeout".
        /// </summary>
        public const String CONST_OTHER_KEY = "other";          // 其它属性的键
        public const String CONST_OTHER_PREFIX = "other:";      // 其它属性的前缀

        //
        // MySQL驱动程序
        //
        public const String CONST_DRIVER_CLASS_MYSQL_CDATA = "System.Data.CData.MySQL"; // CData ADO.NET驱动程序类
        public const String CONST_DRIVER_CLASS_ACCESS_CDATA = "System.Data.CData.Access"; // CData ADO.NET驱动程序类
        public const String CONST_DRIVER_CLASS_MYSQL = "MySql.Data.MySqlClient"; // ADO.NET驱动程序类
        /// <summary>
        /// These class strings are the keys under which ADO.NET entries are cached, and
        /// GetODBCDrivers maps each ODBC data source onto one of them. CONST_DRIVER_CLASS_MYSQL
        /// also receives its own delimiter and last-ID query when it is found among installed
        /// factories.
        /// </summary>
        public const String CONST_DRIVER_CLASSES_POSTGRESQL = "Npgsql"; // ADO.NET驱动程序类的前缀
        public const String CONST_DRIVER_CLASS_SQLITE = "System.Data.SQLite"; // ADO.NET驱动程序类

        //
        // SQL SERVER驱动程序
        //
        public const String CONST_DRIVER_CLASSES_SQLSERVER = "System.Data.SqlClient"; // ADO.NET驱动程序类的前缀

        //
        // ORACLE驱动程序
        //
        public const String CONST_DRIVER_CLASS_ORACLEMANAGED = "Oracle.DataAccess.Client"; // ADO.NET驱动程序类
        public const String CONST_DRIVER_CLASS_ORACLE = "System.Data.OracleClient"; // ADO.NET驱动程序类

        //
        // DB2驱动程序
        //
        public const String CONST_DRIVER_CLASSES_DB2 = "IBM.Data.DB2"; // ADO.NET驱动程序类的前缀

        //
        // ODBC驱动程序
        //
        public const String CONST_DRIVER_CLASSES_ODBC = "System.Data.Odbc"; // ADO.NET驱动程序类的前缀

        //
        // 驱动程序名字
        //
        protected internal String _sDriverName = null;

        //
        // 驱动程序类型
        //
        protected internal int _iDriverType = CONST_DRIVER_TYPE_JDBC;

        //
        // 默认驱动程序类
        //
        protected internal String _sDefaultDriverClass = null;

        //
        // 连接属性
        //
        protected internal T<ELE> _aoProperties = null;
        /// <summary>
        /// Indexes _aoProperties by each property's B. The dynamic parser looks properties up here,
        /// so both collections must be refilled together, as the constructor and GetProperties do.
        /// </summary>
        protected internal nn<String, ELE> _anProperties = new nn<String, ELE>();

        //
        // 是否为动态加载的驱动程序
        //
        private bool _bDynamic = false;
        /// <summary>
        /// Holds the wrapped failure of a dynamic property load. GetProperties rethrows this same
        /// object on every later call instead of running OnLoad again.
        /// </summary>
        protected internal ua _oSavedException = null;

        //
        // 是否已注册
        //
        private bool _bRegistered = false;

        private String _sDefaultCatalog = null;                 // 默认目录
        private bool _bSupportedIdentifierDelimiter = false;
        /// <summary>
        /// Defaults to '@'. The built-in entries that set ':' pass it on through CopyFrom to every
        /// entry copied from them.
        /// </summary>
        private char _chParamMarker = '@';
        private bool _bParseUserName = false;
        private bool _bUseSequence = false;                     // 最后插入的ID是否来自序列
        private String _sLastInsertedIDQuery = null;            // 查询最后插入ID的SQL语句
        /// <summary>
        /// Keys are stored upper-cased, each mapped to true. AddIdentifiableKey and CopyFrom only
        /// ever add keys, and nothing in this class removes them.
        /// </summary>
        private nn<String, bool> _ctrlDriverCaps = new nn<String, bool>();

        //
        // URL前缀、URL后缀、默认模式、标识符定界符、是否区分大小写
        //
        private uE.abs _oSettings = new uE.abs();

        //
        // 加载连接属性
        //
        protected abstract void OnLoad();

        //
        // 构造函数
        //
        public EvX( String sDriverName, int iDriverType, String sDefaultDriverClass )
            :this( sDriverName, iDriverType, sDefaultDriverClass, null)
        { }

        //
        // 构造函数
        //
        public EvX(String sDriverName, int iDriverType, String sDefaultDriverClass, T<ELE> aoProperties )
        {
            _sDriverName = sDriverName;
            _iDriverType = iDriverType;
            _sDefaultDriverClass = sDefaultDriverClass;
            _aoProperties = aoProperties;

            // Prefix and suffix start empty, so ParseURL accepts any non-empty text and
            // GetConnectionString adds nothing around the properties until SetURLPrefix or
            // SetURLSuffix is called.
            _oSettings.i = "";
            _oSettings.l = "";
            // The delimiter is a format pattern: JDBC entries use the %s placeholder and all
            // others use {0}. CopyFrom rewrites one form into the other when copying between
            // types.
            _oSettings.C = iDriverType == CONST_DRIVER_TYPE_JDBC ? "\"%s\"" : "\"{0}\"";

            // Dynamic mode is chosen only when the static flag is already on at construction and
            // the list is null or empty; GetProperties then loads the list lazily. Otherwise a
            // supplied list is indexed at once, and a null list leaves both collections empty.
            if ( CONST_DYNAMIC && ( _aoProperties == null || _aoProperties.x() <= 0 ) )
                _bDynamic = true;
            else
            {
                if ( _aoProperties != null )
                {
                    foreach ( ELE oProperty in _aoProperties )
                        _anProperties.t( oProperty.B, oProperty);
                }
            }
        }

        //
        // 获取连接属性
        //
        public virtual T<ELE> GetProperties( String sName )
        {
			// Outside dynamic mode, the list given to the constructor is returned as is, possibly
			// null. In dynamic mode the list is built once: OnLoad fills a new list,
			// OnAddDefaultURLProperties reorders it, and each property is then indexed into
			// _anProperties.
			if ( CONST_DYNAMIC && _bDynamic )
			{
				// 检查原来的异常
				if ( _oSavedException != null )
					throw _oSavedException;

				// The null check makes the load one-shot. The new list is assigned before OnLoad
				// runs, so after a failure the list is non-null, and only the saved-exception
				// check above keeps later calls failing.
				if ( _aoProperties == null )
				{
					try
					{
						_aoProperties = new T<ELE>();
						_anProperties.Clear();

                        OnLoad();

                        OnAddDefaultURLProperties( _aoProperties );

						foreach ( ELE oProperty in _aoProperties )
							_anProperties.t( oProperty.B, oProperty);
                    }
                    catch ( Exception oException )
					{
						// The wrapper is stored before it is thrown, so every later call on this
						// instance throws the same exception object.
						_oSavedException = new ua( "GetProperties", StringTools.FK( oException ), oException );

						throw _oSavedException;
					}
				}
			}

            return _aoProperties;
        }

        //
        // 获取连接字符串
        //
        public virtual String GetConnectionString( nn<String, String> anProperties, String sKeyPrefix, int iMaskMode, String sMaskText )
        {
            // Order matters here. The extra-properties text is rebuilt into anProperties before
            // OnBuildConnectionString reads it, so keys under sKeyPrefix + "other:" reach the
            // output through the Other property. The caller's map is modified by this step.
            EF oConnectionString = new EF();

            oConnectionString.l( GetURLPrefix() );

            // A null key prefix is treated as empty, so values are then looked up by the plain V
            // of each property.
            sKeyPrefix = sKeyPrefix == null ? "" : sKeyPrefix;

            SetOtherProperties( anProperties, sKeyPrefix, BuildOtherProperties( anProperties, sKeyPrefix ) );

            // GetProperties may trigger the lazy dynamic load here and can rethrow that load's
            // saved failure.
            OnBuildConnectionString( GetProperties( null ), anProperties, sKeyPrefix, iMaskMode, oConnectionString );

            oConnectionString.l( GetURLSuffix() );

            // ADO.NET and ODBC results get a ';' appended when they are non-empty and their last
            // character is not already ';'. JDBC results are left as built. Example: a body ending
            // in "Database=db" gets ";", while one ending in "Pwd=x;" does not.
            if ( GetDriverType() != CONST_DRIVER_TYPE_JDBC && oConnectionString.x > 0 && oConnectionString[oConnectionString.x - 1] != ';' )
                oConnectionString.l( ';' );

            return oConnectionString.ToString();
        }

        //
        // 加载URL
        //
        public virtual nn<String, String> ParseURL( String sConnectionString, String sDriverClass, int iMaskMode )
        {
            // The returned map always holds the result of the extra-properties split. When the
            // text is rejected by StringTools.jd, or lacks the configured prefix or suffix,
            // OnParseConnectionString contributes nothing.
            nn<String, String> anProperties = new nn<String, String>();

            // An empty prefix or suffix is not tested, so a driver with neither accepts every
            // string that StringTools.jd does not reject.
            if ( !StringTools.jd( sConnectionString )
                && ( StringTools.jd( GetURLPrefix() ) || sConnectionString.StartsWith( GetURLPrefix() ) )
                && ( StringTools.jd( GetURLSuffix() ) || sConnectionString.EndsWith( GetURLSuffix() ) ) )
            {
                if ( !StringTools.jd( GetURLPrefix() ) )
                    sConnectionString = Ek.n( sConnectionString, GetURLPrefix().Length );

                if ( !StringTools.jd( GetURLSuffix() ) )
                    sConnectionString = Ek.M( sConnectionString, 0, sConnectionString.Length - GetURLSuffix().Length );

                // When the text held only the prefix and suffix, nothing remains and the property
                // parser is skipped.
                if ( !StringTools.jd( sConnectionString ) )
                {
					try
					{
						// Any parser failure is rethrown inside a new ua tagged "ParseURL", with
						// the original exception passed as the inner exception.
						OnParseConnectionString( sConnectionString, GetProperties( null ), anProperties, iMaskMode );
                    }
                    catch ( Exception oException )
					{
						throw new ua( "ParseURL", StringTools.FK( oException ), oException );
					}
				}
			}

            // This runs even when nothing was parsed. It splits the text stored under "other" into
            // separate "other:" keys using an empty key prefix, which is the shape
            // BuildOtherProperties later merges back.
            ParseOtherProperties( anProperties, "" );

            return anProperties;
        }

        //
        // 获取数据库连接属性
        //
        public virtual void GetConnectionProperties( IOperationContext oParent, String sDriverClass, bool bGetProperties )
        {
			// With bGetProperties false, the field is read directly. A dynamic entry that has not
			// loaded yet therefore reports a null list, and its URL format shows the {CONNECTION
			// PROPERTIES} placeholder.
			T<ELE> aoProperties = bGetProperties ? GetProperties( null ) : _aoProperties;

			oParent.lV( "DriverName", GetDriverName() );
			oParent.lV( "DriverType", GetDriverTypeText( GetDriverType() ) );
			oParent.lV( "DriverClass", GetDefaultDriverClass() );
			oParent.lV( "URLPrefix", GetURLPrefix() );
			oParent.lV( "URLSuffix", GetURLSuffix() );
			oParent.lV( "URLFormat", OnBuildURLFormat( aoProperties ) );
			oParent.lV( "Capabilities", OnGetCapabilities() );
			oParent.lV( "IsDynamic", StringTools.KC( _bDynamic ) );

            // IF is called once after the driver-level values, and again after each reported
            // property inside OnAddConnectionProperties.
            oParent.IF();

            // Per-property details are added only when they were requested and the list holds at
            // least one property.
            if ( bGetProperties && aoProperties != null && aoProperties.x() > 0 )
                OnAddConnectionProperties( oParent, aoProperties );
        }

        //
        // 获取URL前缀
        //
        public String GetURLPrefix()
        { return _oSettings.i; }

        //
        // 获取URL后缀
        //
        public String GetURLSuffix()
        { return _oSettings.l; }

        //
        // 返回驱动程序名字
        //
        public String GetDriverName()
        { return _sDriverName; }

        //
        // 返回驱动程序类型
        //
        public int GetDriverType()
        { return _iDriverType; }

        //
        // 返回默认驱动程序类
        //
        public String GetDefaultDriverClass()
        { return _sDefaultDriverClass; }

        //
        // 返回默认目录
        //
        public String GetDefaultCatalog()
        { return _sDefaultCatalog; }

        public bool GetSupportedIdentifierDelimiter()
        { return _bSupportedIdentifierDelimiter; }

        //
        // 返回默认模式
        //
        public String GetDefaultSchema()
        { return _oSettings.j; }

        //
        // 获取标识符定界符
        //
        public String GetIdentifierDelimiter()
        { return _oSettings.C; }

        //
        // 获取参数的占位符
        //
        public char GetParamMarker()
        { return _chParamMarker; }

        //
        // 是否分析User信息
        //
        public bool GetParseUserName()
        { return _bParseUserName; }

        //
        // 是否区分大小写
        //
        public bool GetCaseSensitive()
        { return _oSettings.k; }

        //
        // 最后插入的ID是否来自序列
        //
        public bool GetUseSequence()
        { return _bUseSequence; }

        public nn<String,bool> GetDriverCaps()
        { return _ctrlDriverCaps; }

        //
        // 查询最后插入的ID的SQL语句
        //
        public String GetLastInsertedIDQuery()
        { return _sLastInsertedIDQuery; }

        /// <summary>
        /// The base returns an empty string, which GetConnectionProperties reports under
        /// Capabilities.
        /// </summary>
        public virtual String OnGetCapabilities()
        {
            return "";
        }

        public virtual void OnSetCapabilities( String sCapabilities )
        {
        }

        //
        // 是否可用
        //
        public virtual bool IsAvailable()
        {
            // The base class reports every driver as available.
            return true;
        }

        //
        // 构建数据库连接字符串的格式
        //
        protected virtual String OnBuildURLFormat( T<ELE> aoProperties )
        {
			// Builds a readable template rather than a usable string. When there is no property
			// list, a literal placeholder stands between the prefix and the suffix.
			EF oConnectionString = new EF( GetURLPrefix() );

			if ( aoProperties != null )
                OnAddConnectionProperties( aoProperties, oConnectionString );
            else
                oConnectionString.l( "{CONNECTION PROPERTIES}" );

			oConnectionString.l( GetURLSuffix() );

			return oConnectionString.ToString();
		}

        //
        // 构建数据库连接字符串
        //
        protected virtual void OnBuildConnectionString( T<ELE> aoProperties, nn<String, String> anProperties, String sKeyPrefix, int iMaskMode, EF oConnectionString )
        {
			// Each property contributes h, then its value text, then D, in list order, so the list
			// order fixes the layout. A null from GetPropertyText drops the property together with
			// its h and D. Example: a value "srv" with empty h and D, followed by "1433" with h
			// ":", yields "srv:1433".
			foreach ( ELE oProperty in aoProperties )
			{
                String sPropertyText = GetPropertyText( oProperty, anProperties, sKeyPrefix, iMaskMode );

				if ( sPropertyText != null )
					oConnectionString.l( oProperty.h ).l( sPropertyText ).l( oProperty.D );
			}
		}

        //
        // 解析数据库连接字符串
        //
        protected virtual void OnParseConnectionString( String sConnectionString, T<ELE> aoProperties, nn<String, String> anProperties, int iMaskMode )
        {
			// Dynamic entries read the text as key/value tokens. The other branch instead walks
			// the ordered property list and locates each property's h and D by position.
			if ( OnIsDynamic() )
			{
		       	npQ oParser = new npQ( sConnectionString );
				EF oOtherProperties = new EF();
				KeyValueToken oItem;

				while ( ( oItem = oParser.Q() ) != null )
				{
					// Tokens whose t is null are skipped and add nothing to either result.
					if ( oItem.t == null )
						continue;

					// An Other token's t is copied as already formatted text, with ';' appended
					// when it lacks one. For example, "A=1;B=2" becomes "A=1;B=2;".
					if ( StringTools.Fg( oItem.u, CONST_OTHER ) )
					{
						oOtherProperties.l( oItem.t );

						if ( !oItem.t.EndsWith( ";" ) )
							oOtherProperties.l( ';' );
					}
					else
					{
						// Known keys are stored under the property's V, passed through
						// UnMaskSensitive when dvv is set. Unknown keys are kept in the extra text
						// as n=t;, so no token with a non-null t is lost.
						ELE oProperty = _anProperties.e( ELE.i( oItem.u ) );

						if ( oProperty != null )
							anProperties.t( oProperty.V, oProperty.dvv ? UnMaskSensitive( oProperty.o, oItem.t, iMaskMode ) : oItem.t );
						else
							oOtherProperties.l( oItem.n ).l( '=' ).l( oItem.t ).l( ';' );
					}
				}

				// The extra text is stored even when it is empty, so the key is always present
				// after a dynamic parse. OnParsedConnectionString then sees the finished map.
				anProperties.t( CONST_OTHER_KEY, oOtherProperties.ToString() );

				OnParsedConnectionString( sConnectionString, anProperties );
			}
			else
			{
                // iOffset1 marks where the current value starts. A property with an empty D cannot
                // find its own end, so it is held in oPendingProperty until the next property's h
                // is found or the text runs out.
                int iOffset1 = 0;
                ELE oPendingProperty = null;
                int ii;

				for ( ii = 0; ii < aoProperties.x(); ii++ )
				{
					ELE oProperty = aoProperties.p( ii );
                    // An empty h matches at the current offset. Otherwise h is searched for from
                    // the current offset onward.
                    int iOffset2 = StringTools.jd( oProperty.h ) ? iOffset1 : sConnectionString.IndexOf( oProperty.h, iOffset1 );
					int iOffset3 = iOffset2 - 1;

					// The first property must match exactly at the current offset; later ones may
					// match anywhere after it. If neither holds, iOffset3 stays one below iOffset2
					// and the property counts as absent. Example: for "srv:1433" with h "" then
					// ":", the first property matches at 0 and the ":" is found at 3.
					if ( iOffset2 == iOffset1 || ( ii > 0 && iOffset2 > iOffset1 ) )
					{
                        // With a D present, the value ends where D next appears after h. If D is
                        // not found, IndexOf returns -1, which is below iOffset2, so the property
                        // counts as absent.
                        iOffset3 = StringTools.jd( oProperty.D ) ? iOffset2 : sConnectionString.IndexOf( oProperty.D, iOffset2 + oProperty.h.Length );
					}

			        if ( iOffset3 >= iOffset2 )
			        {
						if ( oPendingProperty != null )
						{
                            // The pending property receives the text between iOffset1 and this
                            // property's h. In the example that is offsets 0 to 3, giving "srv".
                            String sMValue = Ek.M( sConnectionString, iOffset1, iOffset2 );

							anProperties.t( oPendingProperty.V, oPendingProperty.dvv ? UnMaskSensitive( oPendingProperty.o, sMValue, iMaskMode ) : sMValue );
						}

						// The next value starts after h; for the ":" found at 3, iOffset1 becomes
						// 4.
						iOffset1 = iOffset2;

						if ( !StringTools.jd( oProperty.h ) )
							iOffset1 += oProperty.h.Length;

						// A found D closes the value at once and moves iOffset1 past D. An empty D
						// leaves iOffset3 equal to iOffset2, which makes this property the new
						// pending one.
						if ( iOffset3 > iOffset2 )
						{
                            String sMValue = Ek.M( sConnectionString, iOffset1, iOffset3 );

							anProperties.t( oProperty.V, oProperty.dvv ? UnMaskSensitive( oProperty.o, sMValue, iMaskMode ) : sMValue );

							iOffset1 = iOffset3 + oProperty.D.Length;
							oPendingProperty = null;
						}
						else
							oPendingProperty = oProperty;
			        }
			        else
			        {
			        	// An absent property with b set stops the scan. ii still points at that
			        	// property, so the defaults loop below starts with it.
			        	if ( oProperty.b )
			        		break;
			        }
			    }

                // A property still pending takes everything from iOffset1 to the end of the text;
                // in the example, the second property gets "1433" from offset 4.
                if ( oPendingProperty != null )
				{
                    String sMValue = Ek.n( sConnectionString, iOffset1 );

					anProperties.t( oPendingProperty.V, oPendingProperty.dvv ? UnMaskSensitive( oPendingProperty.o, sMValue, iMaskMode ) : sMValue );
				}

                //
                // 其余的必需属性使用默认值
                //
                for ( ; ii < aoProperties.x(); ii++ )
                {
                    // After a stop, every remaining property with b set receives its r, passed
                    // through UnMaskSensitive when dvv is set. When the scan reached the end of
                    // the list, this loop does nothing.
                    ELE oProperty = aoProperties.p( ii );

                    if ( oProperty.b )
                        anProperties.t( oProperty.V, oProperty.dvv ? UnMaskSensitive( oProperty.o, oProperty.r, iMaskMode ) : oProperty.r );
                }
			}
        }

        //
        // 添加数据库连接属性
        //
        protected virtual void OnAddConnectionProperties( IOperationContext oParent, T<ELE> aoProperties )
        {
			// Only properties with dvw set are reported. Each one is followed by a single IF call,
			// and every entry of T is reported under the same "Choice#" label.
			foreach ( ELE oProperty in aoProperties )
			{
				if ( oProperty.dvw )
				{
					oParent.lV( "DisplayName", oProperty.I );
					oParent.lV( "Name", oProperty.U );
					oParent.lV( "Description", oProperty.W );
                    oParent.lV( "Required", StringTools.KC( oProperty.b ) );
					oParent.lV( "DefaultValue", oProperty.r );

					if ( oProperty.T != null && oProperty.T.Length > 0 )
					{
						foreach ( String sChoice in oProperty.T )
							oParent.lV( "Choice#", sChoice );
					}

                    oParent.lV( "Prefix", oProperty.h );
                    oParent.lV( "Suffix", oProperty.D );
                    oParent.lV( "Category", oProperty.e );
                    oParent.lV( "Type", oProperty.y );
					oParent.lV( "IsPassword", StringTools.KC( oProperty.dvv ) );

					oParent.IF();
				}
			}
		}

        //
        // 添加数据库连接属性
        //
        protected virtual void OnAddConnectionProperties( T<ELE> aoProperties, EF oConnectionString )
        {
			foreach ( ELE oProperty in aoProperties )
			{
				// Only properties with b set, or whose o equals Other, appear in the template.
				// Example: h ":", U "Port", r "1433" and D "" give ":<Port|1433>"; when
				// StringTools.jd rejects r, the "|" part is left out.
				if ( oProperty.b || oProperty.o.Equals( CONST_OTHER ) )
				{
	                oConnectionString.l( oProperty.h ).l( '<' ).l( oProperty.U );

					if ( !StringTools.jd( oProperty.r ) )
						oConnectionString.l( '|' ).l( oProperty.r );

					oConnectionString.l( '>' ).l( oProperty.D );
				}
			}
		}

        //
        // 添加默认URL属性
        //
        protected virtual void OnAddDefaultURLProperties( T<ELE> aoProperties )
        {
            // After the ELR sort, properties whose V matches a name in asNames are swapped to the
            // front in asNames order and get b set. The rest stay behind them in sorted order,
            // except for positions changed by the swaps.
            aoProperties.Sort( new ELR() );

            // Matching uses Equals, so a V must equal one of these lower-case names exactly to be
            // moved.
            String[] asNames = new String[] { "url", "server", "host", "port", "database", "user", "username", "accountid", "password", "securitytoken" };

            int iIndex2 = 0;

            for ( int iIndex1 = 0; iIndex1 < asNames.Length; iIndex1++ )
            {
                // Each search starts at iIndex2, so properties already placed are not matched
                // again, and a name with no match is simply passed over. Example: sorted
                // [database, host, other, password, port] becomes [host, port, database, password,
                // other], with the first four marked.
                for ( int iIndex3 = iIndex2; iIndex3 < aoProperties.x(); iIndex3++ )
                {
                    if ( aoProperties.p( iIndex3 ).V.Equals( asNames[iIndex1] ) )
                    {
                        if ( iIndex3 != iIndex2 )
                        {
                            ELE oProperty = aoProperties.p( iIndex3 );

                            aoProperties[iIndex3] = aoProperties[iIndex2];
                            aoProperties[iIndex2] = oProperty;
                        }

                        aoProperties.p( iIndex2 ).b = true;

                        iIndex2++;

                        break;
                    }
                }
            }
        }

        //
        // 是否动态加载驱动程序?
        //
        protected virtual bool OnIsDynamic()
        {
            // OnParseConnectionString calls this to choose its branch, while GetProperties reads
            // _bDynamic directly, so an override changes only how text is parsed.
            return _bDynamic;
        }

        //
        // 数据库连接字符串解析完毕
        //
        protected virtual void OnParsedConnectionString( String sConnectionString, nn<String, String> anProperties )
        {
        }

        //
        // 获取克隆对象
        //
        protected virtual EvX OnClone()
        {
			// The base throws, so FireLoadIdentifiableKeyWords works only when the cached class
			// entry's type overrides this method.
			throw new ua( "cloneInternal", "Unsupported to clone the driver info." );
        }

        //
        // 添加标识函数
        //
        protected internal void AddIdentifiableFunction( String sKey )
        {
			// Adds both the bare name and the name followed by "()"; for example,
			// LAST_INSERT_ROWID and LAST_INSERT_ROWID().
			AddIdentifiableKey( sKey );
			AddIdentifiableKey( sKey + "()" );
        }

        //
        // 添加标识键字
        //
        protected internal void AddIdentifiableKey( String sKey )
        {
			// Keys are upper-cased, so "identity" and "IDENTITY" end up as one entry.
			_ctrlDriverCaps.t( sKey.ToUpper(), true );
        }

        //
        // 从对象复制内容
        //
        protected internal void CopyFrom( EvX oDriverInfo )
        {
			// Copies only dialect settings. Name, type, class, property list, URL prefix and URL
			// suffix keep the values set at construction, so each ADO.NET entry can reuse the
			// settings of a JDBC entry.
			_sDefaultCatalog = oDriverInfo._sDefaultCatalog;
			_bSupportedIdentifierDelimiter = oDriverInfo._bSupportedIdentifierDelimiter;
            _oSettings.j = oDriverInfo._oSettings.j;

			// The delimiter pattern is converted when exactly one side is JDBC; for example, a
			// JDBC source with "[%s]" gives "[{0}]" to a non-JDBC target. Between two non-JDBC
			// types it is copied unchanged.
			if ( _iDriverType == oDriverInfo._iDriverType )
				_oSettings.C = oDriverInfo._oSettings.C;
            else if ( oDriverInfo._iDriverType == CONST_DRIVER_TYPE_JDBC )
                _oSettings.C = oDriverInfo._oSettings.C.Replace( "%s", "{0}" );
			else if ( _iDriverType == CONST_DRIVER_TYPE_JDBC )
                _oSettings.C = oDriverInfo._oSettings.C.Replace( "{0}", "%s" );
            else
                _oSettings.C = oDriverInfo._oSettings.C;

			_chParamMarker = oDriverInfo._chParamMarker;
			_bParseUserName = oDriverInfo._bParseUserName;
			_oSettings.k = oDriverInfo._oSettings.k;
			_bUseSequence = oDriverInfo._bUseSequence;
			_sLastInsertedIDQuery = oDriverInfo._sLastInsertedIDQuery;

			// Capabilities are merged: each key of the source is added with true, and keys already
			// present here stay.
			a oKeys = StringTools.Fb<String, bool>( oDriverInfo._ctrlDriverCaps );

			while ( oKeys.l() )
				 _ctrlDriverCaps.t( (String)oKeys.A(), true );
        }

        //
        // 从对象复制全部内容
        //
        protected internal EvX CopyAllFrom( EvX oDriverInfo )
        {
            // Takes over the identity, property list and index, dynamic state, saved failure, URL
            // prefix and suffix, and registration flag. CopyFrom then supplies the dialect
            // settings, and the method returns this.
            _sDriverName = oDriverInfo._sDriverName;
            _iDriverType = oDriverInfo._iDriverType;
            _sDefaultDriverClass = oDriverInfo._sDefaultDriverClass;
            _aoProperties = oDriverInfo._aoProperties;
            _anProperties = oDriverInfo._anProperties;
            _bDynamic = oDriverInfo._bDynamic;
            _oSavedException = oDriverInfo._oSavedException;

            _oSettings.i = oDriverInfo._oSettings.i;
            _oSettings.l = oDriverInfo._oSettings.l;

            _bRegistered = oDriverInfo._bRegistered;

            OnSetCapabilities( OnGetCapabilities() );
            CopyFrom( oDriverInfo );

            return this;
        }

        /// <summary>
        /// The value set here is what ParseURL requires at the start of its input and what
        /// GetConnectionString writes first.
        /// </summary>
        protected internal void SetURLPrefix( String sURLPrefix )
        {
            _oSettings.i = sURLPrefix;
        }

        protected internal void SetURLSuffix( String sURLSuffix )
        {
            _oSettings.l = sURLSuffix;
        }

        protected internal void SetIdentifierDelimiter( String sIdentifierDelimiter )
        {
            _oSettings.C = sIdentifierDelimiter;
        }

        protected internal void SetLastInsertedIDQuery( String sLastInsertedIDQuery )
        {
            _sLastInsertedIDQuery = sLastInsertedIDQuery;
        }

        /// <summary>
        /// MASK replaces any value with CONST_MASK_TEXT. ENCRYPT returns the encrypted text, or the
        /// plain value after logging a warning when encryption throws. Any other mode returns
        /// sValue unchanged; sName is used only in that warning.
        /// </summary>
        protected internal String MaskSensitive( String sName, String sValue, int iMaskMode )
        {
            if ( iMaskMode == CONST_PASSWORD_MASK_MODE_MASK )
                return CONST_MASK_TEXT;
            else  if ( iMaskMode == CONST_PASSWORD_MASK_MODE_ENCRYPT )
            {
                try
                {
                    return Encrypt( sValue );
                }
                catch ( Exception oException )
                {
                    if ( InternalLogService != null )
                        InternalLogService.lo( "warning", "Unable to encrypt the property [" + sName + "]: " + StringTools.FK( oException ) );
                }
            }

            return sValue;
        }

        /// <summary>
        /// Only ENCRYPT changes the value; for example, "******" read back in MASK mode stays
        /// "******". When decryption throws, the input is returned unchanged after the warning is
        /// logged.
        /// </summary>
        protected internal String UnMaskSensitive( String sName, String sValue, int iMaskMode )
        {
            if ( iMaskMode == CONST_PASSWORD_MASK_MODE_ENCRYPT )
            {
                try
                {
                    return Decrypt( sValue );
                }
                catch ( Exception oException )
                {
                    if ( InternalLogService != null )
                        InternalLogService.lo( "warning", "Unable to decrypt the property [" + sName + "]: " + StringTools.FK( oException ) );
                }
            }

            return sValue;
        }

        /// <summary>
        /// Encrypt and Decrypt differ only in the first argument they pass to ELw.v.
        /// </summary>
        private String Encrypt( String sValue )
        {
            return ELw.v( true, sValue, true );
        }

        private String Decrypt( String sValue )
        {
            return ELw.v( false, sValue, true );
        }

        /// <summary>
        /// Decides whether and how a property appears. It returns null to drop the property, "" to
        /// keep it with an empty value, or its text, masked when dvv is set. The lookup key is
        /// sKeyPrefix + V.
        /// </summary>
        protected internal String GetPropertyText( ELE oProperty, nn<String, String> anProperties, String sKeyPrefix, int iMaskMode )
        {
            String sValue = anProperties.e( sKeyPrefix + oProperty.V );

            // A property missing from the map is dropped unless dvw is set; with dvw set it falls
            // through to its default.
            if ( sValue == null && !oProperty.dvw )
                return null;

            // An explicit empty value is kept as empty only when r is non-empty. A blank Port with
            // default 1433 therefore writes its h and D with nothing between them, rather than
            // 1433.
            if ( sValue != null && sValue.Length <= 0 && oProperty.r.Length > 0 )
                return "";

            // Missing values fall back to r. If StringTools.jd then rejects the value, the
            // property is dropped.
            if ( sValue == null )
                sValue = oProperty.r;

            if ( StringTools.jd( sValue ) )
                return null;

            if ( oProperty.dvv )
                sValue = MaskSensitive( oProperty.o, sValue, iMaskMode );

            return sValue;
        }

        private String GetOtherProperties( nn<String, String> anProperties, String sKeyPrefix )
        {
			return anProperties.e( sKeyPrefix + CONST_OTHER_KEY );
        }

        private void SetOtherProperties( nn<String, String> anProperties, String sKeyPrefix, String sOtherProperties )
        {
			anProperties.t( sKeyPrefix + CONST_OTHER_KEY, sOtherProperties );
        }

        /// <summary>
        /// Merges two sources of extra properties: the text already stored under the other key,
        /// split into entries, and any keys in anProperties starting with sKeyPrefix + "other:".
        /// The second source is added last, so it wins for the same name. Returns npa's text for
        /// the merged set, or null when the set is empty.
        /// </summary>
        private String BuildOtherProperties( nn<String, String> anProperties, String sKeyPrefix )
        {
			try
			{
				nn<String, String> anOthers = new nn<String, String>();

				ParseOtherProperties( anOthers, sKeyPrefix, GetOtherProperties( anProperties, sKeyPrefix ) );

				String sOtherPrefix = sKeyPrefix + CONST_OTHER_PREFIX;
				a oKeys = StringTools.Fb<String, String>( anProperties );

				while ( oKeys.l() )
				{
					String sKey = (String)oKeys.A();

					if ( sKey.StartsWith( sOtherPrefix ) )
						anOthers.t( sKey, anProperties.e( sKey ) );
				}

				// Example with an empty key prefix: other = "A=1;" and other:B = "2" hand A and B
				// to the builder. With neither present, null is returned and GetConnectionString
				// overwrites other with null.
				if ( anOthers.K() > 0 )
				{
					npa oBuilder = new npa();

					oKeys = StringTools.Fb<String, String>( anOthers );

					while ( oKeys.l() )
					{
						String sKey = (String)oKeys.A();

						oBuilder.w( Ek.n( sKey, sOtherPrefix.Length ), anOthers.e( sKey ) );
					}

					return oBuilder.r();
				}
			}
			catch ( Exception oException )
			{
				throw new ua( "buildOther", StringTools.FK( oException ) );
			}

			return null;
        }

        private void ParseOtherProperties( nn<String, String> anProperties, String sKeyPrefix )
        {
            ParseOtherProperties( anProperties, sKeyPrefix, GetOtherProperties( anProperties, sKeyPrefix ) );
        }

        /// <summary>
        /// Each token read from npQ is stored under sKeyPrefix + "other:" + its n, with t as the
        /// value. Nothing happens when StringTools.jd rejects the text, and any failure is rethrown
        /// as a ua tagged "parseOther".
        /// </summary>
        private void ParseOtherProperties( nn<String, String> anProperties, String sKeyPrefix, String sOtherProperties )
        {
			if ( !StringTools.jd( sOtherProperties ) )
			{
                //
                // 格式：name=value;
                //
                try
                {
                    npQ oParser = new npQ( sOtherProperties );
                    String sOtherPrefix = sKeyPrefix + CONST_OTHER_PREFIX;
                    KeyValueToken oItem;

                    while ( ( oItem = oParser.Q() ) != null )
                        anProperties.t( sOtherPrefix + oItem.n, oItem.t );
                }
			    catch ( Exception oException )
			    {
				    throw new ua( "parseOther", StringTools.FK( oException ) );
			    }
			}
		}

        //
        // 初始化缺省驱动程序信息
        //
        public static void Initialize( IOperationContext oContext )
        {
            // The check is doubled around _syncInitializer, so only the first successful call does
            // the work. A call that throws leaves the flag false, and the next call clears the
            // caches and starts over.
            if ( !_bStaticInitialized )
            {
                lock ( _syncInitializer )
                {
                    if ( !_bStaticInitialized )
                    {
                        // The log service is fetched first so that the failure paths below can log
                        // through it.
                        InternalLogService = (iM)oContext.RY( "log.service" );

                        _jdbcDriverInfos.Clear();
                        _adonetDriverInfos.Clear();
                        _odbcDriverInfos.Clear();
                        _namedDriverInfos.Clear();
                        _classDriverInfos.Clear();

                        // This single Other property instance is added to every built-in list
                        // below, except one that builds its own with "&".
                        ELE oOtherProperty = new ELE( CONST_OTHER, "", "text", ";", "", CONST_OTHER, false );

                        // In dynamic mode several entries get a null list, which makes their
                        // constructors mark them dynamic, so GetProperties later loads those lists
                        // through OnLoad.
                        T<ELE> aoProperties;

                        //
                        // MySQL 数据库
                        //
                        if ( CONST_DYNAMIC )
                            aoProperties = null;
                        else
                        {
                            aoProperties = new T<ELE>();

                            aoProperties.Add( new ELE( "Server", "localhost", "text", "Server=", "" ) );
                            aoProperties.Add( new ELE( "Port", "3306", "int", ";Port=", "" ) );
                            aoProperties.Add( new ELE( "Database", "", "text", ";Database=", "" ) );
                            aoProperties.Add( new ELE( "User", "", "text", ";User=", "" ) );
                            aoProperties.Add( new ELE( "Password", "", "password", ";Password=", "" ) );
                            aoProperties.Add( oOtherProperty );
                        }

                        // Each database registers its JDBC entry first. The matching ADO.NET entry
                        // then copies that entry's dialect settings through CopyFrom, which turns
                        // the delimiter into its {0} form.
                        EvX oMySQLJDBCDriverInfo = new Evi( "MySQL", CONST_DRIVER_TYPE_JDBC, "cdata.jdbc.mysql.MySQLDriver",
                            "jdbc:cdata:mysql:", "",
                            aoProperties );

                        oMySQLJDBCDriverInfo._oSettings.C = "`%s`";
                        oMySQLJDBCDriverInfo._sLastInsertedIDQuery = "SELECT LAST_INSERT_ID() AS id";

                        RegisterDriverInfo( oMySQLJDBCDriverInfo );

                        if ( CONST_DYNAMIC )
                            aoProperties = null;
                        else
                        {
                            aoProperties = new T<ELE>();

                            aoProperties.Add( new ELE( "Server", "localhost", "text", "Server=", "" ) );
                            aoProperties.Add( new ELE( "Port", "3306", "int", ";Port=", "" ) );
                            aoProperties.Add( new ELE( "Database", "", "text", ";Database=", "" ) );
                            aoProperties.Add( new ELE( "User", "", "text", ";User=", "" ) );
                            aoProperties.Add( new ELE( "Password", "", "password", ";Password=", "" ) );
                            aoProperties.Add( oOtherProperty );
                        }

                        EvX oMySQLADONETDriverInfo = new Evi( "MySQL", CONST_DRIVER_TYPE_ADONET, CONST_DRIVER_CLASS_MYSQL_CDATA,
                            aoProperties );

                        // CopyFrom runs before registration, so any keyword clones made inside
                        // RegisterDriverInfo start from the copied settings.
                        oMySQLADONETDriverInfo.CopyFrom( oMySQLJDBCDriverInfo );
                        RegisterDriverInfo( oMySQLADONETDriverInfo );

                        //
                        // Microsoft Access 数据库
                        //
                        if ( CONST_DYNAMIC )
                            aoProperties = null;
                        else
                        {
                            aoProperties = new T<ELE>();

                            aoProperties.Add( new ELE( "DataSource", "My.accdb", "file", "DataSource=", ";" ) );
                            aoProperties.Add( oOtherProperty );
                        }

                        EvX oAccessJDBCDriverInfo = new Evi( "Microsoft Access", CONST_DRIVER_TYPE_JDBC, "cdata.jdbc.access.AccessDriver",
                            "jdbc:cdata:access:", "",
                            aoProperties );

                        RegisterDriverInfo( oAccessJDBCDriverInfo );

                        // This entry is built from the same aoProperties variable as the JDBC
                        // entry above, with no new list created in between.
                        EvX oAccessADONETDriverInfo = new Evi( "Microsoft Access", CONST_DRIVER_TYPE_ADONET, CONST_DRIVER_CLASS_ACCESS_CDATA,
                            aoProperties );

                        oAccessADONETDriverInfo.CopyFrom( oAccessJDBCDriverInfo );
                        RegisterDriverInfo( oAccessADONETDriverInfo );

                        //
                        // PostgreSQL 数据库
                        //
                        aoProperties = new T<ELE>();

                        // This list is created in both modes, so the JDBC entry built from it
                        // never becomes dynamic.
                        aoProperties.Add( new ELE( "Host", "localhost", "text", "//", "" ) );
                        aoProperties.Add( new ELE( "Port", "5432", "int", ":", "" ) );
                        aoProperties.Add( new ELE( "Database", "postgres", "text", "/", "" ) );
                        aoProperties.Add( new ELE( "User", "", "text", "?user=", "" ) );
                        aoProperties.Add( new ELE( "Password", "", "password", "&password=", "" ) );
                        aoProperties.Add( new ELE( CONST_OTHER, "", "text", "&", "", CONST_OTHER, false ) );

                        EvX oPostgreSQLJDBCDriverInfo = new ELp( "PostgreSQL", "org.postgresql.Driver", "jdbc:postgresql:", "",
                            aoProperties );

                        // CopyFrom later passes the catalog, the sequence flag and this query to
                        // the ADO.NET entry; the query contains {0}.
                        oPostgreSQLJDBCDriverInfo._sDefaultCatalog = "public";
                        oPostgreSQLJDBCDriverInfo._bUseSequence = true;
                        oPostgreSQLJDBCDriverInfo._sLastInsertedIDQuery = "SELECT CURRVAL('{0}') AS id";

                        RegisterDriverInfo( oPostgreSQLJDBCDriverInfo );

                        if ( CONST_DYNAMIC )
                            aoProperties = null;
                        else
                        {
                            aoProperties = new T<ELE>();

                            aoProperties.Add( new ELE( "Host", "localhost", "text", "HOST=", "" ) );
                            aoProperties.Add( new ELE( "Port", "5432", "int", ";PORT=", "" ) );
                            aoProperties.Add( new ELE( "Database", "postgres", "text", ";DATABASE=", "" ) );
                            aoProperties.Add( new ELE( "User", "", "text", ";USER ID=", "" ) );
                            aoProperties.Add( new ELE( "Password", "", "password", ";PASSWORD=", "" ) );
                            aoProperties.Add( oOtherProperty );
                        }

                        EvX oPostgreSQLADONETDriverInfo = new EvM( "PostgreSQL", CONST_DRIVER_CLASSES_POSTGRESQL,
                            aoProperties );

                        oPostgreSQLADONETDriverInfo.CopyFrom( oPostgreSQLJDBCDriverInfo );
                        RegisterDriverInfo( oPostgreSQLADONETDriverInfo );

                        //
                        // SQLite数据库
                        //
                        aoProperties = new T<ELE>();

                        aoProperties.Add( new ELE( "Data Source", "mysqlite.db", "file", "", "" ) );
                        aoProperties.Add( oOtherProperty );

                        EvX oSQLiteJDBCDriverInfo = new ELp( "SQLite", "org.sqlite.JDBC", "jdbc:sqlite:", "",
                            aoProperties );

                        oSQLiteJDBCDriverInfo._sDefaultCatalog = "main";
                        oSQLiteJDBCDriverInfo._oSettings.C = "[%s]";
						// Together these calls add three identifiable keys: the bare key and both
						// forms of the function name.
						oSQLiteJDBCDriverInfo.AddIdentifiableKey( "LAST_INSERT_ID" );
						oSQLiteJDBCDriverInfo.AddIdentifiableFunction( "LAST_INSERT_ROWID" );
                        oSQLiteJDBCDriverInfo._sLastInsertedIDQuery = "SELECT LAST_INSERT_ROWID() AS id";

                        RegisterDriverInfo( oSQLiteJDBCDriverInfo );

                        aoProperties = new T<ELE>();

                        aoProperties.Add( new ELE( "Data Source", "mysqlite.db", "file", "Data Source=", "" ) );
                        aoProperties.Add( oOtherProperty );

                        EvX oSQLiteADONETDriverInfo = new EvM( "SQLite", CONST_DRIVER_CLASS_SQLITE,
                            aoProperties );

                        oSQLiteADONETDriverInfo.CopyFrom( oSQLiteJDBCDriverInfo );
                        RegisterDriverInfo( oSQLiteADONETDriverInfo );

                        //
                        // SQL SERVER数据库
                        //
                        aoProperties = new T<ELE>();

                        aoProperties.Add( new ELE( "Server", "localhost", "text", "", "" ) );
                        aoProperties.Add( new ELE( "Port", "1433", "int", ":", "" ) );
                        aoProperties.Add( new ELE( "Database", "Northwind", "text", ";DatabaseName=", "" ) );
                        aoProperties.Add( new ELE( "User", "", "text", ";User=", "" ) );
                        aoProperties.Add( new ELE( "Password", "", "password", ";Password=", "" ) );
                        aoProperties.Add( oOtherProperty );

                        EvX oSQLServerJDBCDriverInfo = new ELp( "SQL Server", "com.microsoft.sqlserver.jdbc.SQLServerDriver", "jdbc:sqlserver://", "",
                            aoProperties );

                        // Only this entry, and entries later copied from it, get
                        // _bSupportedIdentifierDelimiter set to true.
                        oSQLServerJDBCDriverInfo._bSupportedIdentifierDelimiter = true;
                        oSQLServerJDBCDriverInfo._oSettings.C = "[%s]";
						oSQLServerJDBCDriverInfo.AddIdentifiableKey( "LAST_INSERT_ID" );
						oSQLServerJDBCDriverInfo.AddIdentifiableKey( "IDENTITY" );
                        oSQLServerJDBCDriverInfo._sLastInsertedIDQuery = "SELECT @@IDENTITY AS id";

                        RegisterDriverInfo( oSQLServerJDBCDriverInfo );

                        if ( CONST_DYNAMIC )
                            aoProperties = null;
                        else
                        {
                            aoProperties = new T<ELE>();

                            aoProperties.Add( new ELE( "Server", "localhost", "text", "Data Source=", "" ) );
                            aoProperties.Add( new ELE( "Database", "Northwind", "text", ";Initial Catalog=", "" ) );
                            aoProperties.Add( new ELE( "User", "", "text", ";User Id=", "" ) );
                            aoProperties.Add( new ELE( "Password", "", "password", ";Password=", "" ) );
                            aoProperties.Add( oOtherProperty );
                        }

                        EvX oSQLServerADONETDriverInfo = new EvM( "SQL Server", CONST_DRIVER_CLASSES_SQLSERVER,
                            aoProperties );

                        oSQLServerADONETDriverInfo.CopyFrom( oSQLServerJDBCDriverInfo );
                        RegisterDriverInfo( oSQLServerADONETDriverInfo );

                        //
                        // ORACLE
                        //
                        aoProperties = new T<ELE>();

                        aoProperties.Add( new ELE( "User", "", "text", "", "" ) );
                        aoProperties.Add( new ELE( "Password", "", "password", "/", "" ) );
                        aoProperties.Add( new ELE( "Server", "localhost", "text", "@", "" ) );
                        aoProperties.Add( new ELE( "Port", "1521", "int", ":", "" ) );
                        aoProperties.Add( new ELE( "SID", "ORCL", "text", ":", "" ) );
                        aoProperties.Add( oOtherProperty );

                        EvX oOracle9iJDBCDriverInfo = new ELp( "Oracle", "oracle.jdbc.OracleDriver", "jdbc:oracle:thin:", "",
                            aoProperties );

                        // This entry is not registered itself. It serves as the CopyFrom source
                        // for the variant and group entries built after it, and it reaches the
                        // caches only as a member of a group.
                        oOracle9iJDBCDriverInfo._chParamMarker = ':';
                        oOracle9iJDBCDriverInfo._bParseUserName = true;
                        // Setting j to CONST_USER makes GetDefaultSchema return the text "User".
                        oOracle9iJDBCDriverInfo._oSettings.j = CONST_USER;
                        oOracle9iJDBCDriverInfo._bUseSequence = true;
                        oOracle9iJDBCDriverInfo._sLastInsertedIDQuery = "SELECT {0}.CurrVal AS id FROM sys.dual";

                        aoProperties = new T<ELE>();

                        aoProperties.Add( new ELE( "User", "", "text", "", "" ) );
                        aoProperties.Add( new ELE( "Password", "", "password", "/", "" ) );
                        aoProperties.Add( new ELE( "Server", "localhost", "text", "@//", "" ) );
                        aoProperties.Add( new ELE( "Port", "1521", "int", ":", "" ) );
                        aoProperties.Add( new ELE( "Service", "ORCL", "text", "/", "" ) );
                        aoProperties.Add( oOtherProperty );

                        EvX oOracle8iJDBCDriverInfo = new ELp( "Oracle", "oracle.jdbc.OracleDriver", "jdbc:oracle:thin:", "",
                            aoProperties );

                        oOracle8iJDBCDriverInfo.CopyFrom( oOracle9iJDBCDriverInfo );

                        // The group entry receives two labels and two variant entries, and only
                        // the group is registered; the variants are reachable only through its
                        // array.
                        EvX oMultiDriverInfo = new Evu( "Oracle",
                            CONST_DRIVER_TYPE_JDBC,
                            "oracle.jdbc.OracleDriver",
                            new String[] { "SID", "Service Name" },
                            new EvX[] { oOracle9iJDBCDriverInfo, oOracle8iJDBCDriverInfo } );

                        oMultiDriverInfo.CopyFrom( oOracle9iJDBCDriverInfo );
                        RegisterDriverInfo( oMultiDriverInfo );

                        aoProperties = new T<ELE>();

                        aoProperties.Add( new ELE( "User", "", "text", "User Id=", "" ) );
                        aoProperties.Add( new ELE( "Password", "", "password", ";Password=", "" ) );
                        aoProperties.Add( new ELE( "Host", "localhost", "text", ";Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=", ")" ) );
                        aoProperties.Add( new ELE( "Port", "1521", "int", "(PORT=", "))" ) );
                        aoProperties.Add( new ELE( "SID", "ORCL", "text", "(CONNECT_DATA=(SID=", ")))" ) );
                        aoProperties.Add( oOtherProperty );

                        EvX oOracle9iADONETDriverInfo = new EvM( "Oracle", CONST_DRIVER_CLASS_ORACLEMANAGED,
                            aoProperties );

						oOracle9iADONETDriverInfo.CopyFrom( oOracle9iJDBCDriverInfo );

                        aoProperties = new T<ELE>();

                        aoProperties.Add( new ELE( "User", "", "text", "User Id=", "" ) );
                        aoProperties.Add( new ELE( "Password", "", "password", ";Password=", "" ) );
                        aoProperties.Add( new ELE( "Host", "localhost", "text", ";Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=", ")" ) );
                        aoProperties.Add( new ELE( "Port", "1521", "int", "(PORT=", "))" ) );
                        aoProperties.Add( new ELE( "Service", "ORCL", "text", "(CONNECT_DATA=(SERVICE_NAME=", ")))" ) );
                        aoProperties.Add( oOtherProperty );

                        EvX oOracle8iADONETDriverInfo = new EvM( "Oracle", CONST_DRIVER_CLASS_ORACLEMANAGED,
                            aoProperties );

						oOracle8iADONETDriverInfo.CopyFrom( oOracle9iJDBCDriverInfo );

                        oMultiDriverInfo = new Evu( "Oracle",
                            CONST_DRIVER_TYPE_ADONET,
                            CONST_DRIVER_CLASS_ORACLEMANAGED,
                            new String[] { "SID", "Service Name" },
                            new EvX[] { oOracle9iADONETDriverInfo, oOracle8iADONETDriverInfo } );

                        oMultiDriverInfo.CopyFrom( oOracle9iJDBCDriverInfo );
                        RegisterDriverInfo( oMultiDriverInfo );

                        //
                        // DB2 数据库
                        //
                        aoProperties = new T<ELE>();

                        aoProperties.Add( new ELE( "Server", "localhost", "text", "", "" ) );
                        aoProperties.Add( new ELE( "Port", "50000", "int", ":", "" ) );
                        aoProperties.Add( new ELE( "Database", "sample", "text", "/", "" ) );
                        aoProperties.Add( new ELE( "User", "", "text", ":user=", "" ) );
                        aoProperties.Add( new ELE( "Password", "", "password", ";password=", "" ) );
                        aoProperties.Add( oOtherProperty );

                        EvX oDB2JDBCDriverInfo = new ELp( "DB2", "com.ibm.db2.jcc.DB2Driver", "jdbc:db2://", ";",
                            aoProperties );

                        oDB2JDBCDriverInfo._oSettings.j = CONST_USER;

                        RegisterDriverInfo( oDB2JDBCDriverInfo );

                        if ( CONST_DYNAMIC )
                            aoProperties = null;
                        else
                        {
                            aoProperties = new T<ELE>();

                            aoProperties.Add( new ELE( "Server", "localhost", "text", "Server=", "" ) );
                            aoProperties.Add( new ELE( "Port", "50000", "int", ":", "" ) );
                            aoProperties.Add( new ELE( "Database", "sample", "text", ";Database=", "" ) );
                            aoProperties.Add( new ELE( "User", "", "text", ";UID=", "" ) );
                            aoProperties.Add( new ELE( "Password", "", "password", ";PWD=", "" ) );
                            aoProperties.Add( oOtherProperty );
                        }

                        EvX oDB2ADONETDriverInfo = new EvM( "DB2", CONST_DRIVER_CLASSES_DB2,
                            aoProperties );

						oDB2ADONETDriverInfo.CopyFrom( oDB2JDBCDriverInfo );
						RegisterDriverInfo( oDB2ADONETDriverInfo );

                        //
                        // ORACLE (OLD FASHION)
                        //
                        aoProperties = new T<ELE>();

                        aoProperties.Add( new ELE( "User", "", "text", "", "" ) );
                        aoProperties.Add( new ELE( "Password", "", "password", "/", "" ) );
                        aoProperties.Add( new ELE( "Server", "localhost", "text", "@", "" ) );
                        aoProperties.Add( new ELE( "Port", "1521", "int", ":", "" ) );
                        aoProperties.Add( new ELE( "SID", "ORCL", "text", ":", "" ) );
                        aoProperties.Add( oOtherProperty );

                        EvX oOracle1JDBCDriverInfo = new ELp( "Oracle (Old Fashion)", "oracle.jdbc.driver.OracleDriver", "jdbc:oracle:thin:", "",
                            aoProperties );

                        oOracle1JDBCDriverInfo.CopyFrom( oOracle9iJDBCDriverInfo );

                        aoProperties = new T<ELE>();

                        aoProperties.Add( new ELE( "User", "", "text", "", "" ) );
                        aoProperties.Add( new ELE( "Password", "", "password", "/", "" ) );
                        aoProperties.Add( new ELE( "Server", "localhost", "text", "@//", "" ) );
                        aoProperties.Add( new ELE( "Port", "1521", "int", ":", "" ) );
                        aoProperties.Add( new ELE( "Service", "ORCL", "text", "/", "" ) );
                        aoProperties.Add( oOtherProperty );

                        EvX oOracle2JDBCDriverInfo = new ELp( "Oracle (Old Fashion)", "oracle.jdbc.driver.OracleDriver", "jdbc:oracle:thin:", "",
                            aoProperties );

						oOracle2JDBCDriverInfo.CopyFrom( oOracle9iJDBCDriverInfo );

						oMultiDriverInfo = new Evu( "Oracle (Old Fashion)",
                            CONST_DRIVER_TYPE_JDBC,
                            "oracle.jdbc.driver.OracleDriver",
                            new String[] { "SID", "Service Name" },
                            new EvX[] { oOracle1JDBCDriverInfo, oOracle2JDBCDriverInfo } );

                        oMultiDriverInfo.CopyFrom( oOracle9iJDBCDriverInfo );
                        // Unlike the groups above, these entries go only into the named and class
                        // caches, not into a type cache. They stay unregistered until
                        // GetDriverInfo finds one and registers it.
                        AddDefaultDriverInfo( oMultiDriverInfo );

                        aoProperties = new T<ELE>();

                        aoProperties.Add( new ELE( "User", "", "text", "User Id=", "" ) );
                        aoProperties.Add( new ELE( "Password", "", "password", ";Password=", "" ) );
                        aoProperties.Add( new ELE( "Host", "localhost", "text", ";Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=", ")" ) );
                        aoProperties.Add( new ELE( "Port", "1521", "int", "(PORT=", "))" ) );
                        aoProperties.Add( new ELE( "SID", "ORCL", "text", "(CONNECT_DATA=(SID=", ")))" ) );
                        aoProperties.Add( oOtherProperty );

                        EvX oOracle1ADONETDriverInfo = new EvM( "Oracle (Old Fashion)", CONST_DRIVER_CLASS_ORACLE,
                            aoProperties );

						oOracle1ADONETDriverInfo.CopyFrom( oOracle9iJDBCDriverInfo );

                        aoProperties = new T<ELE>();

                        aoProperties.Add( new ELE( "User", "", "text", "User Id=", "" ) );
                        aoProperties.Add( new ELE( "Password", "", "password", ";Password=", "" ) );
                        aoProperties.Add( new ELE( "Host", "localhost", "text", ";Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=", ")" ) );
                        aoProperties.Add( new ELE( "Port", "1521", "int", "(PORT=", "))" ) );
                        aoProperties.Add( new ELE( "Service", "ORCL", "text", "(CONNECT_DATA=(SERVICE_NAME=", ")))" ) );
                        aoProperties.Add( oOtherProperty );

                        EvX oOracle2ADONETDriverInfo = new EvM( "Oracle (Old Fashion)", CONST_DRIVER_CLASS_ORACLE,
                            aoProperties );

						oOracle2ADONETDriverInfo.CopyFrom( oOracle9iJDBCDriverInfo );

						oMultiDriverInfo = new Evu( "Oracle (Old Fashion)",
                            CONST_DRIVER_TYPE_ADONET,
                            CONST_DRIVER_CLASS_ORACLE,
                            new String[] { "SID", "Service Name" },
                            new EvX[] { oOracle1ADONETDriverInfo, oOracle2ADONETDriverInfo } );

                        oMultiDriverInfo.CopyFrom( oOracle9iJDBCDriverInfo );
                        AddDefaultDriverInfo( oMultiDriverInfo );

                        if ( CONST_DYNAMIC )
                        {
                            //
                            // 获取当前环境下的ADO.NET驱动程序信息
                            //
                            try
                            {
                                // Lists the installed ADO.NET providers; the INVARIANTNAME of each
                                // row is the class key used below.
                                DataTable oDataTable = DbProviderFactories.GetFactoryClasses();

                                foreach ( DataRow oDataRow in oDataTable.Rows )
                                {
                                    String sDriverClass = (String)oDataRow["INVARIANTNAME"]; // 驱动程序类

                                    // Rows whose class already has a cached entry, or whose name
                                    // StringTools.jd rejects, get no new entry. For
                                    // CONST_DRIVER_CLASS_SQLITE, a connection is created from its
                                    // factory and closed.
                                    if ( StringTools.jd( sDriverClass ) || _classDriverInfos.ContainsKey( GetDriverStringKey( "*", CONST_DRIVER_TYPE_ADONET, sDriverClass ) ) )
                                    {
                                        if ( StringTools.Fg( sDriverClass, CONST_DRIVER_CLASS_SQLITE ) )
                                            DbProviderFactories.GetFactory( sDriverClass ).CreateConnection().Close();
                                    }
                                    else if ( StringTools.KI( sDriverClass ).StartsWith( "system.data.cdata." ) )
                                    {
                                        // Classes whose StringTools.KI form starts with
                                        // "system.data.cdata." are named CONST_CDATA_PREFIX plus
                                        // their last dotted segment (for example, "a.b.c.Foo"
                                        // gives the prefix + "Foo") and are registered at once.
                                        EvX oDriverInfo = Evi.F( CONST_CDATA_PREFIX + sDriverClass.Substring( sDriverClass.LastIndexOf( '.' ) + 1 ), CONST_DRIVER_TYPE_ADONET, sDriverClass, "", "" );

                                        RegisterDriverInfo( oDriverInfo );
                                    }
                                    else
                                    {
                                        // Other providers are named from StringTools.FI of the
                                        // NAME column and the class. They are only added to the
                                        // named and class caches, so they reach a type cache on
                                        // first lookup.
                                        EvX oDriverInfo = new EvM( StringTools.FI( (String)oDataRow["NAME"], sDriverClass ), sDriverClass );

                                        if ( StringTools.Fg( sDriverClass, CONST_DRIVER_CLASS_MYSQL ) )
                                        {
                                            // The {0} delimiter form is used here because this is
                                            // an ADO.NET entry.
                                            oDriverInfo._oSettings.C = "`{0}`";
                                            oDriverInfo.AddIdentifiableFunction( "LAST_INSERT_ID" );
                                            oDriverInfo._sLastInsertedIDQuery = "SELECT LAST_INSERT_ID() AS id";
                                        }

                                        AddDefaultDriverInfo( oDriverInfo );
                                    }
                                }
                            }
                            catch ( Exception oException )
                            {
                                String sFailMessage = "Initialize providers failed. " + StringTools.FK( oException );

                                if ( InternalLogService != null )
                                    InternalLogService.In( sFailMessage );

                                // Throwing here ends Initialize before _bStaticInitialized is set,
                                // so the ODBC step below is skipped and the next call retries
                                // everything.
                                throw new ua( "InitializeProviders", sFailMessage, oException );
                            }

                            //
                            // 获取当前环境下的ODBC驱动程序信息
                            //
                            try
                            {
                                T<ELF> aoDrivers = GetODBCDrivers();

                                aoProperties = new T<ELE>();

                                ELE oDataSourceProperty = new ELE( "DataSourceName", "", "text", "Dsn=", ";" );
                                ELE oDriverProperty = new ELE( "Driver", "", "text", "Driver={", "};" );

                                oDataSourceProperty.I = "Data Source Name (DSN)";

                                // Both choice arrays are filled index by index from the same
                                // driver list, so choice i of each comes from the same ELF, and
                                // the first one becomes r. With no drivers, neither T nor r is set
                                // here.
                                if ( aoDrivers.x() > 0 )
                                {
                                    oDataSourceProperty.T = new String[aoDrivers.x()];
                                    oDriverProperty.T = new String[aoDrivers.x()];

                                    for ( int iIndex = 0; iIndex < aoDrivers.x(); iIndex++ )
                                    {
                                        oDataSourceProperty.T[iIndex] = aoDrivers.p( iIndex ).e;
                                        oDriverProperty.T[iIndex] = aoDrivers.p( iIndex ).K;
                                    }

                                    oDataSourceProperty.r = oDataSourceProperty.T[0];
                                    oDriverProperty.r = oDriverProperty.T[0];
                                }

                                aoProperties.Add( oDataSourceProperty );
                                aoProperties.Add( oDriverProperty );
                                aoProperties.Add( new ELE( "User", "", "text", "Uid=", ";" ) );
                                aoProperties.Add( new ELE( "Password", "", "password", "Pwd=", ";" ) );
                                aoProperties.Add( oOtherProperty );

                                // GetDriverInfo returns this entry for ODBC lookups that miss. It
                                // and every per-data-source entry below are built from the same
                                // aoProperties.
                                _oDefaultODBCDriverInfo = new ELj( new ELF( "ODBC", null, null ), aoProperties );

								RegisterDriverInfo( _oDefaultODBCDriverInfo );

                                for ( int iIndex = 0; iIndex < aoDrivers.x(); iIndex++ )
                                {
                                    EvX oDriverInfo = new ELj( aoDrivers.p( iIndex ), aoProperties );

									RegisterDriverInfo( oDriverInfo );
                                }
                            }
                            catch ( Exception oException )
                            {
                                String sFailMessage = "Initialize ODBC failed. " + StringTools.FK( oException );

                                if ( InternalLogService != null )
                                    InternalLogService.In( sFailMessage );

								throw new ua( "InitializeODBC", sFailMessage, oException );
							}
                        }

                        _bStaticInitialized = true;
                    }
                }
            }
        }

        //
        // 配置驱动程序的关键词
        //
        public static void ConfigureDriver( int iDriverType, String sDriverClass, String[] asKeys )
        {
            // An empty class or key list is ignored. Keys are deduplicated in order, and each new
            // key clones the class's current entry under that name right away. The list is then
            // stored so RegisterDriverInfo can repeat the cloning for entries registered later; a
            // later call for the same type and class replaces it.
            if ( StringTools.jd( sDriverClass ) || asKeys == null || asKeys.Length <= 0 )
                return;

            lock ( _syncLoadHelper )
            {
                String sDriverStringKey = GetDriverStringKey( "*", iDriverType, sDriverClass );
                T<String> asKeyWords = new T<String>();

                foreach ( String sKey in asKeys )
                {
                    if ( StringTools.jd( sKey ) || asKeyWords.Contains( sKey ) )
                        continue;

                    asKeyWords.Add( sKey );

                    FireLoadIdentifiableKeyWords( sDriverStringKey, sKey );
                }

                _allKeyWords.t( sDriverStringKey, asKeyWords );
            }
        }

        //
        // 返回驱动程序接口
        //
        public static ICollection<EvX> GetDriverInfos( int iDriverType )
        {
            // An unknown type throws inside GetDriverInfoHashtable. Otherwise the collection comes
            // from O() on that type's cache.
            return (ICollection<EvX>)GetDriverInfoHashtable( iDriverType ).O();
        }

        //
        // 获取驱动程序信息
        //
        public static EvX GetDriverInfo( String sName, int iDriverType, String sDriverClass )
        {
            String sDriverStringKey = null;
            nn<String, EvX> nnDriverInfos = null;

			// A name matching CONST_OTHER_KEY by StringTools.Fg counts as no name, and one alias
			// name is mapped onto another before a cache is chosen.
			if ( StringTools.Fg( sName, CONST_OTHER_KEY ) )
				sName = null;
			else if ( StringTools.Fg( sName, "CData MySQL" ) )
				sName = "MySQL";

            // With both name and class, the exact name|type|class key is tried in the type cache
            // first, then *|type|class in the class cache. Example: ("A", 2, "X") finds A's entry
            // if one was registered; otherwise it finds the last entry added for class X.
            if ( !StringTools.jd( sName ) && !StringTools.jd( sDriverClass ) )
            {
                sDriverStringKey = GetDriverStringKey( sName, iDriverType, sDriverClass );
                nnDriverInfos = GetDriverInfoHashtable( iDriverType );

                if ( !nnDriverInfos.ContainsKey( sDriverStringKey ) )
                {
                    sDriverStringKey = GetDriverStringKey( "*", iDriverType, sDriverClass );
                    nnDriverInfos = _classDriverInfos;
                }
            }
            else if ( !StringTools.jd( sName ) )
            {
                // With only a name, the named cache is searched under name|type|*; it holds the
                // most recent entry added with that name and type.
                sDriverStringKey = GetDriverStringKey( sName, iDriverType, "*" );
                nnDriverInfos = _namedDriverInfos;
            }
            else if ( !StringTools.jd( sDriverClass ) )
            {
                sDriverStringKey = GetDriverStringKey( "*", iDriverType, sDriverClass );
                nnDriverInfos = _classDriverInfos;
            }
            else
                throw new ua( "Get", "The driver name and driver class should not be null at the same time." );

            EvX oDriverInfo;

            if ( nnDriverInfos.ContainsKey( sDriverStringKey ) )
            {
                oDriverInfo = nnDriverInfos.e( sDriverStringKey );

                // Entries placed only by AddDefaultDriverInfo are registered here on first use,
                // under the lock with a second check. This puts them in their type cache and
                // applies any configured keyword clones.
                if ( !oDriverInfo._bRegistered )
                {
                    lock ( _syncLoadHelper )
                    {
                        if ( !oDriverInfo._bRegistered )
                            RegisterDriverInfo( oDriverInfo );
                    }
                }
            }
            else
                oDriverInfo = iDriverType == CONST_DRIVER_TYPE_ODBC ? _oDefaultODBCDriverInfo : null;

            return oDriverInfo;
        }

        //
        // 获取驱动程序类型常数
        //
        public static int GetDriverType( String sDriverType )
        {
            if ( StringTools.Fg( sDriverType, "JDBC" ) )
                return CONST_DRIVER_TYPE_JDBC;
            else if ( StringTools.Fg( sDriverType, "ADONET" ) || StringTools.Fg( sDriverType, "ADO.NET" ) )
                return CONST_DRIVER_TYPE_ADONET;
            else if ( StringTools.Fg( sDriverType, "ODBC" ) )
                return CONST_DRIVER_TYPE_ODBC;

            // Text matching none of the names above maps to ADO.NET.
            return CONST_DRIVER_TYPE_ADONET;
        }

        //
        // 获取驱动程序类型名称
        //
        public static String GetDriverTypeText( int iDriverType )
        {
            switch ( iDriverType )
            {
                case CONST_DRIVER_TYPE_JDBC:
                    return "JDBC";

                case CONST_DRIVER_TYPE_ADONET:
                    return "ADONET";

                case CONST_DRIVER_TYPE_ODBC:
                    return "ODBC";

                default:
                    return "ADONET";
            }
        }

        /// <summary>
        /// Constructors and Initialize read this flag at the moment they run. It must therefore be
        /// set before Initialize to affect the built-in entries, and a successful Initialize does
        /// not run again.
        /// </summary>
        public static void EnableDynamicProvider( bool bEnabled )
        {
            CONST_DYNAMIC = bEnabled;
        }

        //
        // 注册驱动程序
        //
        public static String RegisterDriverInfo( EvX oDriverInfo )
        {
            // Stores the entry in its type cache under name|type|class and makes it the current
            // entry for its name and class through AddDefaultDriverInfo. It then replays any
            // keywords ConfigureDriver saved for its class and returns the type-cache key.
            lock ( _syncLoadHelper )
            {
                oDriverInfo._bRegistered = true;

                nn<String, EvX> oDriverInfos = GetDriverInfoHashtable( oDriverInfo._iDriverType );
                String sDriverStringKey = GetDriverStringKey( oDriverInfo._sDriverName, oDriverInfo._iDriverType, oDriverInfo._sDefaultDriverClass );

                oDriverInfos.t( sDriverStringKey, oDriverInfo );

                AddDefaultDriverInfo( oDriverInfo );

                String sAllKey = GetDriverStringKey( "*", oDriverInfo._iDriverType, oDriverInfo._sDefaultDriverClass );

                if ( _allKeyWords.ContainsKey( sAllKey ) )
                {
                    foreach ( String sKey in _allKeyWords.e( sAllKey ) )
                        FireLoadIdentifiableKeyWords( sAllKey, sKey );
                }

                return sDriverStringKey;
            }
        }

        //
        // 按关键词克隆驱动程序信息
        //
        private static void FireLoadIdentifiableKeyWords( String sAllKey, String sKey )
        {
            // Works only from the class's current entry, and skips a keyword equal to that entry's
            // name under case-sensitive Equals. The clone always enters the named cache, and also
            // enters the type cache when the class entry is registered. Example: keyword K for
            // type 2 and class C builds keys from "K|2|*" and "K|2|C".
            if ( _classDriverInfos.ContainsKey( sAllKey ) )
            {
                EvX oDriverInfo = _classDriverInfos.e( sAllKey );

                if ( !oDriverInfo._sDriverName.Equals( sKey ) )
                {
                    EvX oClone = oDriverInfo.OnClone();

                    oClone._sDriverName = sKey;

                    _namedDriverInfos.t( GetDriverStringKey( sKey, oDriverInfo._iDriverType, "*" ), oClone );

                    if ( oDriverInfo._bRegistered )
                    {
                        GetDriverInfoHashtable( oDriverInfo._iDriverType ).t(
                            GetDriverStringKey( sKey, oDriverInfo._iDriverType, oDriverInfo._sDefaultDriverClass ), oClone );
                    }
                }
            }
        }

        //
        // 获取驱动程序信息Hash表
        //
        private static nn<String, EvX> GetDriverInfoHashtable( int iDriverType )
        {
            // JDBC, ADO.NET and ODBC each have their own cache; any other type value throws a ua.
            switch ( iDriverType )
            {
                case CONST_DRIVER_TYPE_JDBC:
                    return _jdbcDriverInfos;
                case CONST_DRIVER_TYPE_ADONET:
                    return _adonetDriverInfos;
                case CONST_DRIVER_TYPE_ODBC:
                    return _odbcDriverInfos;
                default:
                    throw new ua( "GetDriverCache", "Unknown driver type: " + iDriverType + "." );
            }
        }

        //
        // 获取驱动程序Hash表主键
        //
        private static String GetDriverStringKey( String sDriverName, int iDriverType, String sDriverClass )
        {
            // Example: name "A", type 2 and class "*" give StringTools.KI of "A|2|*". A "*" in the
            // name or class position is what separates named-cache keys from class-cache keys.
            return StringTools.KI( sDriverName + "|" + iDriverType + "|" + sDriverClass );
        }

        //
        // 按名字和驱动程序类登记驱动程序信息
        //
        private static void AddDefaultDriverInfo( EvX oDriverInfo )
        {
            // Overwrites any earlier entry with the same key, so the last entry added wins for a
            // given name or class; nothing is put into a type cache here.
            _namedDriverInfos.t( GetDriverStringKey( oDriverInfo._sDriverName, oDriverInfo._iDriverType, "*" ), oDriverInfo );
            _classDriverInfos.t( GetDriverStringKey( "*", oDriverInfo._iDriverType, oDriverInfo._sDefaultDriverClass ), oDriverInfo );
        }

        //
        // 检查ODBC驱动程序类型
        //
        private static T<ELF> GetODBCDrivers()
        {
			T<ELF> aoDrivers = new T<ELF>();

			// Reads machine-wide registry data. Each value name under this key is taken as a data
			// source, and its data as a driver name whose ODBCINST.INI subkey supplies the Driver
			// value.
			RegistryKey oDriverHive = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources" );

			if ( oDriverHive != null )
			{
				try
				{
					String[] asDataSources = oDriverHive.GetValueNames();

					if ( asDataSources != null && asDataSources.Length > 0 )
					{
						foreach ( String sDataSource in asDataSources )
						{
							String sDriverName = Convert.ToString( oDriverHive.GetValue( sDataSource ) );

							RegistryKey ctrlDriverValue = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\ODBC\ODBCINST.INI\" + sDriverName );

							if ( ctrlDriverValue != null )
							{
								try
								{
									String sDriverFile = Convert.ToString( ctrlDriverValue.GetValue( "Driver" ) );

									if ( !StringTools.jd( sDriverFile ) )
									{
										String sDriverClass = null;

                                        // StringTools.X of the Driver value, upper-cased, is
                                        // matched against known prefixes first. Only when no
                                        // prefix matches is the upper-cased driver name searched
                                        // for database words, and data sources mapped to no class
                                        // are left out.
                                        String sTemp = StringTools.X( sDriverFile ).ToUpper();

                                        if ( sTemp.StartsWith( "MYODBC" ) || sTemp.StartsWith( "CDATA.ODBC.MYSQL" ) )
											sDriverClass = CONST_DRIVER_CLASS_MYSQL;
                                        else if ( sTemp.StartsWith( "PSQLODBC" ) )
											sDriverClass = CONST_DRIVER_CLASSES_POSTGRESQL;
                                        else if ( sTemp.StartsWith( "SQLSRV" ) || sTemp.StartsWith( "SQLNCLI" ) || sTemp.StartsWith( "MSODBCSQL" ) )
											sDriverClass = CONST_DRIVER_CLASSES_SQLSERVER;
                                        else if ( sTemp.StartsWith( "SQORA" ) )
											sDriverClass = CONST_DRIVER_CLASS_ORACLEMANAGED;
                                        else if ( sTemp.StartsWith( "CDATA.ODBC." ) )
											sDriverClass = "System.Data.CData.*";
										else
										{
											String sName = sDriverName.ToUpper();

											if ( sName.Contains( "MYSQL" ) )
												sDriverClass = CONST_DRIVER_CLASS_MYSQL;
											else if ( sName.Contains( "POSTGRESQL" ) )
												sDriverClass = CONST_DRIVER_CLASSES_POSTGRESQL;
											else if ( sName.Contains( "SQL SERVER" ) )
												sDriverClass = CONST_DRIVER_CLASSES_SQLSERVER;
											else if ( sName.Contains( "ORACLE" ) )
												sDriverClass = CONST_DRIVER_CLASS_ORACLEMANAGED;
										}

										if ( !StringTools.jd( sDriverClass ) )
											aoDrivers.Add( new ELF( sDataSource, sDriverName, sDriverClass ) );
									}
                                }
                                finally
                                {
									// Each subkey opened in the loop is closed in finally, even
									// when reading its values throws.
									ctrlDriverValue.Close();
                                }
							}
						}
					}
				}
				finally
				{
					oDriverHive.Close();
				}
			}

			return aoDrivers;
        }

        /// <summary>
        /// Initialize sets this from the context. Every log call checks it for null first, so
        /// nothing is logged before Initialize runs.
        /// </summary>
        protected internal static iM InternalLogService = null;

        //
        // 全局JDBC驱动程序缓存
        //
        private static nn<String, EvX> _jdbcDriverInfos = new nn<String, EvX>();

        //
        // 全局ADO.NET驱动程序缓存
        //
        private static nn<String, EvX> _adonetDriverInfos = new nn<String, EvX>();

        //
        // 全局ODBC驱动程序缓存
        //
        private static nn<String, EvX> _odbcDriverInfos = new nn<String, EvX>();

        //
        // 按名字的驱动程序缓存
        //
        private static nn<String, EvX> _namedDriverInfos = new nn<String, EvX>();

        //
        // 按驱动程序类的驱动程序缓存
        //
        private static nn<String, EvX> _classDriverInfos = new nn<String, EvX>();

        //
        // 全局关键词描述信息缓存
        //
        private static nn<String, T<String>> _allKeyWords = new nn<String, T<String>>();

        //
        // 缺省ODBC驱动程序信息
        //
        private static ELj _oDefaultODBCDriverInfo = null;

        //
        // 静态成员初始化情况
        //
        private static bool _bStaticInitialized = false;

        //
        // 初始化的同步管理器
        //
        private static object _syncInitializer = new object();

        //
        // 注册驱动程序信息的同步管理器
        //
        private static object _syncLoadHelper = new object();

        //
        // 是否为动态驱动程序信息
        //
        private static bool CONST_DYNAMIC = false;

    }
}
