using System.IO;
using System.Web;
using System.Net.Security;
using System.Security;
using System.Security.Principal;
using System.Management;
using Microsoft.VisualBasic;


namespace kwo170n
{
    /// <summary>
	/// Http web invocation strategy.
	/// </summary>
	internal abstract class HttpWebInvocation : EaF
    {
         protected internal IOperationContext activeParams;

        internal string label;
        protected internal abstract void Send();
		public abstract void SetProperty(string name, string value);
		public abstract string GetStatusText();
		public abstract string GetResponseText();
		public abstract int GetStatusCode();
		public abstract string GetResponseContentType();
		public abstract string GetResponseHeaders();
		public abstract byte[] GetResponseBytes();
		public abstract System.IO.Stream GetResponseStream();
        #region Variable declarations
	
         #region Parameters
        /// <summary>
		/// The request URL.
		/// </summary>
		protected internal string url = null;		

		/// <summary>
		/// Header information.
		/// </summary>
		protected internal nk headers = new nk(); 

		/// <summary>
		/// Holds the header names.
		/// </summary>
		protected internal string[] headerNames = null; 

		/// <summary>
		/// Holds the header values.
		/// </summary>
		protected internal string[] headerValues = null;

		/// <summary>
		/// Holds the internalconfig name and value pairs.
		/// </summary>
		protected internal string[] internalConfig = null;					

		/// <summary>
		/// User name.
		/// </summary>
		protected internal string user = null;					

		/// <summary>
		/// Password.
		/// </summary>
		protected internal string password = null;	

		/// <summary>
		/// Authentication scheme.
		/// </summary>
		protected internal string authScheme = "";	

		/// <summary>
		/// Kerberos Service Principal Name (SPN).
		/// </summary>
		protected internal string kerberosSpn = "";	

		/// <summary>
		/// Kerberos realm.
		/// </summary>
		protected internal string kerberosRealm = "";		

		/// <summary>
		/// Kerberos KDC.
		/// </summary>
		protected internal string kerberosKdc = ""; 	

		/// <summary>
		/// Proxy Server name.
		/// </summary>
		protected internal string proxyServer = null;					

		/// <summary>
		/// Proxy auto-detection flag.
		/// </summary>
		protected internal string proxyAuto = "false";	 	

		/// <summary>
		/// Proxy port.
		/// </summary>
		protected internal int proxyPort = -1;		

		/// <summary>
		/// Proxy user.
		/// </summary>
		protected internal string proxyUser = null;	 	

		/// <summary>
		/// Proxy password.
		/// </summary>
		protected internal string proxyPassword = null;					

		/// <summary>
		/// Proxy authentication scheme.
		/// </summary>
		protected internal string proxyAuthScheme = null;				

		/// <summary>
		/// Proxy authentication token.
		/// </summary>
		protected internal string proxyAuthToken = null;					

		/// <summary>
		/// Proxy SSL type.
		/// </summary>
		protected internal string proxySslType = "auto"; 	
		
		/// <summary>
		/// Firewall server.
		/// </summary>
		protected internal string firewallServer = null;	 		 					  

		/// <summary>
		/// Firewall port.
		/// </summary>
		protected internal int firewallPort = -1;						

		/// <summary>
		/// Firewall user.
		/// </summary>
		protected internal string firewallUser = null;					

		/// <summary>
		/// Firewall password.
		/// </summary>
		protected internal string firewallPassword = null;					

		/// <summary>
		/// Firewall type.
		/// </summary>
		protected internal string firewallType = null;     	  

		/// <summary>
		/// Cookies.
		/// </summary>
		protected internal nk cookies = new nk();	

		/// <summary>
		/// Timeout value in seconds.
		/// </summary>
		protected internal int timeout = 60;							

		/// <summary>
		/// Content type.
		/// </summary>
		protected internal string contentType = null;							

		/// <summary>
		/// Request data.
		/// </summary>
		protected internal string data = null;						

		/// <summary>
		/// If-Modified-Since header.
		/// </summary>
		protected internal string ifModifiedSince = null;					

		/// <summary>
		/// Request method.
		/// </summary>
		protected internal string method = null;	  							

		protected internal string extraValue = null;							

		protected internal byte[] binaryData = null;	 

		/// <summary>
		/// Follow redirects flag.
		/// </summary>
		protected internal bool followRedirects = true; 

		/// <summary>
		/// Default headers.
		/// </summary>
		protected internal nk defaultHeaders = new nk();											

		/// <summary>
		/// Token cookies.
		/// </summary>
		protected internal nk tokenCookies = new nk();									      

		protected internal byte[] inputBuffer = new byte[0];	   		

		protected internal byte[] outputBuffer = new byte[0];						  

		/// <summary>
		/// Form fields.
		/// </summary>
		protected internal nk formFields = new nk(); 		
		#endregion

		#region Response

		/// <summary>
		/// The http response code.
		/// </summary>
		protected internal string responseCode = null;

		/// <summary>
		/// The contents of the http response.
		/// </summary>
		protected internal byte[] responseContent = null;	 								  

	        #endregion

		#region Request	

		/// <summary>
		/// Http protocol version:
		/// 1.0 or 1.1 (default is 1.1)
		/// </summary>
		protected internal string httpVersion = "1.1";

		/// <summary>
		/// Body encoding type (default is "URL").
		/// </summary>
		protected internal string encodingType = "URL";

		/// <summary>
		/// To record response to the given file.
		/// </summary>
		protected internal string recordToFile = null;


		/// <summary>
		/// Redirect flag (default value is true).
		/// </summary>
		protected internal bool autoRedirect = true;

		/// <summary>
		/// Charset.
		/// </summary>
		protected internal string charset = "utf-8";

		/// <summary>
		/// HTTP Referer header.
		/// </summary>
		protected internal string referer = null;

		/// <summary>
		/// Authentication token.
		/// </summary>
		protected internal string authToken = "";

		/// <summary>
		/// Service Principal Name.
		/// </summary>
		protected internal string servicePrincipalName = "";

		protected internal string outputFile = null;

		protected internal EYO bufferMode = null;
		#endregion

		#region Logging

		/// <summary>
		/// Logfile name.
		/// </summary>
		protected internal string logFile = null;

		/// <summary>
		/// Verbosity level.
		/// </summary>
		protected internal int verbosity = 1;

		/// <summary>
		/// The connection identifier.
		/// </summary>
		protected internal string connectionId = null;
		#endregion

		/// <summary>
		/// Content length.
		/// </summary>
		protected internal string contentLength = null;

		/// <summary>
		/// Use Managed Security API flag.
		/// </summary>
		protected internal bool useManagedSecurityApi = false;
		#endregion Variable declarations

		#region Constructors
		/// <summary>
		/// Initializes invocation strategy. 	
		/// </summary>	   
		public HttpWebInvocation() { }

		/// <summary>
		/// Initializes invocation strategy with the 
		/// specific request parameters.
		/// </summary>	
		/// <param name="_activeParams">The request parameters.</param>
		public HttpWebInvocation(IOperationContext _activeParams) : base()
		{
			this.activeParams = _activeParams;
			LoadParams(_activeParams);
		}


		/// <summary>
		/// Initializes invocation strategy with the 
		/// specific request parameters.
		/// </summary>	
		/// <param name="url">The request URI.</param>
		/// <param name="_activeParams">The request parameters</param>
		public HttpWebInvocation(string url, IOperationContext _activeParams) : base()
		{
			this.activeParams = _activeParams;
			LoadParams(_activeParams) ;
			this.url = url ;			
		}
		#endregion Constructors

		/// <summary>
		/// Builds the URL-encoded query string from the given values.
		/// </summary>
		protected internal string BuildQueryString(nk values)
		{
			EF builder = new EF();
			a enumerator = (a)values.k();
			while (enumerator.l())
			{
				string key = (string)enumerator.A();
				if (builder.x > 0)
				{
					builder.l("&");
				}
				builder.l(key);
				builder.l("=");
				builder.l(StringTools.jo((string)values.K(key)));
			}
			return nXk.Y<object>(builder, 156, 'Ñ');
		}

		#region Long init function
		/// <summary>
		/// Initializes the request parameters.
		/// </summary>
		/// <param name="_activeParams">The request parameters.</param>
		protected internal void LoadParams(IOperationContext _activeParams)
		{	object tmp;
			this.activeParams = _activeParams;

			//Determine the target url
			url = _activeParams.Rx("url"); 
			bool skip = url == null || Fwa.K<string, string>(Http2ConnectionState.T<string>(url, 166, '\u0081'), "http://", '\u0002', 65) || Fwa.K<string, string>(Http2ConnectionState.T<string>(url, 490, 'Ǎ'), "https://", '\u001B', 88);
			if (!skip)
			{
				throw Eav.y( "HttpException" , 
					"The url must begin with http:// or https://", new object[0] );
			}

			//The user name
			user = _activeParams.Rx("user");
			
			//The password
			password = _activeParams.Rx("password");

			//The authentication scheme
			authScheme = _activeParams.Rx(G.lj);

			//The Kerberos Service Principal Name
			kerberosSpn = _activeParams.Rx("kerberosspn"); 

			//The Kerberos realm
			kerberosRealm = _activeParams.Rx("kerberosrealm"); 

			//The Knowledge Distribution Centre (KDC) name
			kerberosKdc = _activeParams.Rx("kerberoskdc"); 	

			//The cookies
			string[] cookieNames = activeParams.Ib().Yt( "cookie:*" ) ;
			skip = cookieNames ==  null ;
			if (!skip)
			{
				for (int i = 0; i < cookieNames.Length; i++)
				{
					string curName = cookieNames[i];
					cookies.R(
						Ek.n( curName, 7 ),
						activeParams.Rx( curName )
					);
				}
			}

			//The internalconfig parameters
			skip = _activeParams.Rl( "internalconfig" ) <= 0;
			if (!skip)
			{
				int count = _activeParams.Ib().Yk( "internalconfig" );
				internalConfig = new string[ count ] ;
				for (int i = 0; i < count; i++)
				{
					internalConfig[i] = _activeParams.lF( "internalconfig" , i );
				}
			}

			//The path to a file where the response should be stored
			this.recordToFile = _activeParams.Rx("recordtofile");

			//The header parameters: names and values must match
			skip = _activeParams.Rl( "header:name" ) <= 0;
			if (!skip)
			{
				int nHeaders = 
					_activeParams.Ib().Yk( "header:name" ) ;

				int nValues = _activeParams.Rl( "header:value" ) ;

				skip = nHeaders == nValues;
				if (!skip)
				{
					throw new Asn1Codec.LocalizedException( 
						"Mismatch between header:name " +
						"and header:value parameters");
				}

				headerNames = new string[ nHeaders ] ;
				headerValues = new string[ nValues ] ;
				for (int i = 0; i < nHeaders; i++)
				{
					string curName =	
						_activeParams.lF( "header:name" , i );

					string curVal =
						_activeParams.lF( "header:value" , i );			

					headerNames[ i ] = curName ;
					headerValues[ i ] = curVal ;			
					headers.R( curName , curVal );
				}
			}

			//Request timeout
			
			object timeoutValue =
				_activeParams.Rx("timeout"); 
			skip = StringTools.jd( timeoutValue as string );
			if (!skip)
			{
				timeout = StringTools.m( 
					_activeParams, "timeout", "http");
			}

			//Proxy server
			proxyServer = _activeParams.Rx("proxy_server"); 

			//Proxy auto
			proxyAuto = _activeParams.Rx("proxy_auto"); 

			skip = !StringTools.jd( proxyAuto );
			if (!skip)
			{
				proxyAuto = "false";
			}
			else 
			{
				proxyAuto = Http2ConnectionState.T<string>(proxyAuto, 720, '˷');
			}

			skip = StringTools.jd( proxyServer ) ||
					StringEqualsProxy.Q<string , string >( proxyAuto , "true" , 780, 822);
			
			if (!skip)
			{			
				//Proxy port
				proxyPort = StringTools.m( _activeParams , 
					"proxy_port" , "http" ); 

				//Proxy user
				this.proxyUser = _activeParams.Rx("proxy_user"); 

				//Proxy password
				proxyPassword = _activeParams.Rx("proxy_password"); 

				//Proxy authentication token
				proxyAuthToken = _activeParams.Rx("proxy_authtoken"); 
				
				//The proxy authentication scheme
				proxyAuthScheme = _activeParams.Rx(X.lj) ;

				object sslType = 
					_activeParams.Rx("proxy_ssltype");

				skip = !( sslType is string ) ;
				if (!skip)
				{
					proxySslType = (string)sslType;
				}
			}

			object fwServ = 
				_activeParams.Rx("firewall_server");

			SetFirewallServer( fwServ as string );
			
			skip = StringTools.jd( fwServ as string );
			if (!skip)
			{
				//Firewall port
				SetFirewallPort( StringTools.m( _activeParams , 
					"firewall_port" , "http" ) ); 

				//Firewall user
				SetFirewallUser( _activeParams.Rx("firewall_user") ); 

				//Firewall password
				SetFirewallPassword( _activeParams.Rx("firewall_password") ); 

				//Firewall type
				SetFirewallType( _activeParams.Rx("firewall_type") ); 
			}

			//The request method
			method = _activeParams.Rx("method"); 


			tmp = _activeParams.Rx("followredirects");
			skip = !StringTools.jd( (string) tmp );
			if (!skip)
			{
				//Follow redirects by default.
				followRedirects = true;
			}
			else 
			{
				followRedirects = InputValueParser.a( 
				_activeParams.Rx("followredirects") ); 
			}				

			//Set the if-modified-since header.
			this.ifModifiedSince = _activeParams.Rx("ifmodifiedsince"); 

			//Set the content type
			this.contentType = _activeParams.Rx("contenttype");				

			//Set the output data in the following URL-encoded format:
			//var1=value1&var2=val2&mult_var1=val3&mult_var1=val4
			ApplyData( _activeParams.Rx("data") ) ; 

			//Set the HTTP protocol string to use:									
			SetHttpVersion( _activeParams.Rx( bB.lj ) );				

			//Set the encoding type
			encodingType = _activeParams.Rx("enctype");
			skip = !StringTools.jd( encodingType );
			if (!skip)
			{
				encodingType = "URL";
			}

			//Set the HTTP Referer header
			tmp = _activeParams.Rx("referer");
			skip = StringTools.jd( tmp as string);
			if (!skip)
			{
				this.referer = tmp as string;								
			}		

			//Set the charset
			object charEncoding = _activeParams.Rx("charset");

			skip = StringTools.jd( (string) charEncoding );
			if (!skip)
			{
				this.charset = charEncoding as string;
			}

			skip = StringTools.jd( _activeParams.Rx("verbosity"));
			if (!skip)
			{
				this.logFile = _activeParams.Rx("logfile");
				verbosity = StringTools.FK( _activeParams.Rx("verbosity"), 1 );
				connectionId = _activeParams.Rx("connectionid"); 
			}


			//Use Managed Security API.
			useManagedSecurityApi = StringTools.FV( _activeParams.Rx("UseManagedSecurityAPI"), false) ; 
		}
		#endregion Long init function

		#region Properties set
		/// <summary>
		/// Sets the redirect flag.
		/// </summary>
		public void SetAutoRedirect(bool value) { autoRedirect = value ; }


		/// <summary>
		/// Sets the path to a file where the response 
		/// should be recorded
		/// </summary>
		public void SetRecordToFile(string value) { recordToFile = value; }


		/// <summary>
		/// Sets the log file.
		/// </summary>
		public void SetLogFile(string value) { logFile = value; }


	    /// <summary>
		/// Sets the verbosity level.
		/// </summary>
		public void SetVerbosity(int value) { verbosity = value; }

			
		/// <summary>
		/// Adds a form field.
		/// </summary>
		public void AddFormField(string key, string value)
		{
            formFields.R(key, value);
		}


       
		/// <summary>
		/// Sets the buffer mode.
		/// </summary>
		public void SetBufferMode(EYO value) { bufferMode = value; }




		/// <summary>
		/// Adds specified header(s).
		/// </summary>
		public void AddHeader(string key, string value)
		{
			headers.R(key, value);
		}
       
		#endregion

		#region Instance methods

		/// <summary>
		/// Executes "GET" method.
		/// </summary>
		/// <returns>HTTP response headers</returns>
		public string Get()
		{
			method = "get";
			Send();
			return GetResponseHeaders();
		}

			/// <summary>
		/// Sets request url and executes the GET method.
		/// </summary>
		/// <param name="url">Request URI.</param>
		/// <returns>HTTP Response Headers</returns>
		public string Get(string url)
		{
			this.url = url;
			method = "get";			
			Send();
			return GetResponseHeaders();
		}


        /// <summary>
		/// Executes "POST" method.
		/// </summary>
		/// <returns>HTTP response headers</returns>
		public string Post()
		{
			method = "post";
			Send();
			
			return GetResponseHeaders();
		}


				/// <summary>
		/// Sets request url and executes "POST" method.
		/// </summary>
		/// <param name="url">Request URI.</param>
		/// <returns>HTTP response headers</returns>
		public string Post(string url)
		{
			this.url = url;
			method = "post";
			Send();
			return GetResponseHeaders();
		}



		/// <summary>
		/// Executes "PUT" method.
		/// </summary>
		/// <returns>HTTP response headers</returns>
		public string Put()
		{
			method = "put";
			Send();
			return GetResponseHeaders();
		}

						/// <summary>
		/// Sets request url and executes "PUT" method.
		/// </summary>
		/// <param name="url">Request URI.</param>
		/// <returns>HTTP response headers</returns>
		public string Put(string url)
		{
			this.url = url;			
			method = "put";
			Send();
			return GetResponseHeaders();
		}



		/// <summary>
		/// Executes "PATCH" method.
		/// </summary>
		/// <returns>HTTP response headers</returns>
		public string Patch()
		{
			method = "patch";
			Send();
			return GetResponseHeaders();
		}

						/// <summary>
		/// Sets request url and executes "PATCH" method.
		/// </summary>
		/// <param name="url">Request URI.</param>
		/// <returns>HTTP response headers</returns>
		public string Patch(string url)
		{
			this.url = url;			
			method = "patch";
			Send();
			return GetResponseHeaders();
		}

		/// <summary>
		/// Executes "DELETE" method.
		/// </summary>
		/// <returns>HTTP response headers</returns>
		public string Delete()
		{
			method = "delete";
			Send();
			return GetResponseHeaders();
		}


		
						/// <summary>
		/// Sets request url and executes "DELETE" method.
		/// </summary>
		/// <param name="url">Request URI.</param>
		/// <returns>HTTP response headers</returns>
		public string Delete(string url)
		{
			this.url = url;			
			method = "delete";
			Send();
			return GetResponseHeaders();
		}


		
		/// <summary>
		/// Executes "HEAD" method.
		/// </summary>
		/// <returns>HTTP response headers</returns>
		public string Head()
		{
			method = "head";
			Send();
			return GetResponseHeaders();
		}




						/// <summary>
		/// Sets request url and executes "HEAD" method.
		/// </summary>
		/// <param name="url">Request URI.</param>
		/// <returns>HTTP response headers</returns>
		public string Head(string url)
		{
			this.url = url;			
			method = "head";
			Send();
			return GetResponseHeaders();
		}


        		/// <summary>
		/// Executes "UPLOAD" method.
		/// </summary>
		/// <returns>HTTP response headers</returns>
		public string Upload()
		{
			method = "upload";
			Send();
			return GetResponseHeaders();
		}

			/// <summary>
		/// Executes the request with the current method.
		/// </summary>
		/// <returns>HTTP response headers</returns>
		public string Execute()
		{
			Send();
			return GetResponseHeaders();
		}



		
						/// <summary>
		/// Sets request url and executes "UPLOAD" method.
		/// </summary>
		/// <param name="url">Request URI.</param>
		/// <returns>HTTP response headers</returns>
		public string Upload(string url)
		{
			this.url = url;		
			method = "upload";
			Send();
			return GetResponseHeaders();
		}




		/// <summary>
		/// Clears all previously added request headers.
		/// </summary>
		public void ClearHeaders()
		{
			headers	= new nk();
			headerNames = null;
			headerValues = null;
			cookies	= new nk();
			this.data	= null;
			formFields = new nk();
		}

		#endregion Instance methods

		#region Public properties get methods


		/// <summary>
		/// Gets default headers.
		/// </summary>
		public nk GetDefaultHeaders() { return defaultHeaders ; }

		/// <summary>
		/// Sets default headers.
		/// </summary>
		public void SetDefaultHeaders(nk value) { defaultHeaders = value; }
		
		/// <summary>
		/// Sets token cookies.
		/// </summary>
		public void SetTokenCookies(nk value) { tokenCookies = value; }
						
		/// <summary>
		/// Gets token cookies.
		/// </summary>
		public nk GetTokenCookies() { return tokenCookies; }

	
 
		/// <summary>
		/// Gets the authentication token.
		/// </summary>
		public string GetAuthToken() { return this.authToken; }

		/// <summary>
		/// Sets the authentication token.
		/// </summary>
		public void SetAuthToken(string value) { this.authToken = value; }

		/// <summary>
		/// Gets the Service Principal Name (SPN)
		/// </summary>
		public string GetServicePrincipalName() { return this.servicePrincipalName ; }

		/// <summary>
		/// Sets the Service Principal Name (SPN)
		/// </summary>
		public void SetServicePrincipalName(string value) { servicePrincipalName = value; }
		

		/// <summary>
		/// Gets the HTTP Protocol version - 1.0 or 1.1
		/// </summary>
		public string GetHttpVersion() { return httpVersion; }



		/// <summary>
		/// Sets the HTTP Protocol version - 1.0 or 1.1 
		/// (null is converted to "1.1")
		/// </summary>
		public void SetHttpVersion(string value)
		{ 
				if ( value == null ) 
				{
					httpVersion = "1.1";
					return;
				}
				
				if ( StringEqualsProxy.Q<string, string>( value, "1.0",  585, 627 ) || StringEqualsProxy.Q<string, string>( value , "1", 335, 373 ) )
				{
					httpVersion = "1.0";
					return;
				}

				if ( StringEqualsProxy.Q<string, string>( value , "1.1", 471, 493) )
				{
					httpVersion = "1.1";
					return;
				}
				throw new Asn1Codec.LocalizedException( "Unknown HTTP Protocol version: "+value);
		} 


		/// <summary>
		/// Gets the url
		/// </summary>
        public string GetUrl() { return this.url; } 
		


		/// <summary>
		/// Sets the url
		/// </summary>
        public void SetUrl(string value) { this.url = value; } 



		/// <summary>
		/// Sets the request headers collection.
		/// </summary>
		public void SetHeaders(nk value) { headers = value; }




		/// <summary>
		/// Gets the request headers collection.
		/// </summary>
		public nk GetHeaders() { return headers ; }




		/// <summary>
		/// Gets the user name.
		/// </summary>
		public string GetUser() { return user ; }



		/// <summary>
		/// Sets the user name
		/// </summary>
		public void SetUser(string value) { user	= value; }	
			


		/// <summary>
		/// Gets the password.
		/// </summary>
		public string GetPassword() { return password; }
			



		/// <summary>
		/// Sets the password.
		/// </summary>
		public void SetPassword(string value) { password = value; }




		/// <summary>
		/// Gets the authentication scheme.
		/// </summary>
		public string GetAuthScheme() { return authScheme ; }
			

		/// <summary>
		/// Sets the authentication scheme.
		/// </summary>
		public void SetAuthScheme(string value) { authScheme = value; }




		/// <summary>
		/// Gets the Kerberos SPN.
		/// </summary>
		public string GetKerberosSpn() { return kerberosSpn ; }
			



		/// <summary>
		/// Sets the Kerberos SPN.
		/// </summary>
		public void SetKerberosSpn(string value) { kerberosSpn = value; }




		/// <summary>
		/// Gets the proxy server.
		/// </summary>
		public string GetProxyServer() { return proxyServer;  }
			


		/// <summary>
		/// Sets the proxy server.
		/// </summary>
		public void SetProxyServer(string value) { proxyServer = value; }




		/// <summary>
		/// Gets the proxy auto flag.
		/// </summary>
		public string GetProxyAuto() { return proxyAuto ; }
			



		/// <summary>
		/// Sets the proxy auto flag.
		/// </summary>
		public void SetProxyAuto(string value) { proxyAuto = value; }




		/// <summary>
		/// Sets the proxy port, -1 by default.
		/// </summary>
		public void SetProxyPort(int value) { proxyPort = value ; }




		/// <summary>
		/// Gets the proxy port, -1 by default.
		/// </summary>
		public int GetProxyPort() { return proxyPort ; }




		/// <summary>
		/// Sets the proxy user.
		/// </summary>
		public void SetProxyUser(string value) { proxyUser = value ; }




		/// <summary>
		/// Gets the user name used to authenticate 
		/// on the proxy server.
		/// </summary>
		public string GetProxyUser() { return proxyUser ; }




		/// <summary>
		/// Sets the password used to authenticate 
		/// on the proxy server.
		/// </summary>
		public void SetProxyPassword(string value) { proxyPassword = value ; }




		/// <summary>
		/// Gets the password used to authenticate on the proxy server.
		/// </summary>
		public string GetProxyPassword() { return proxyPassword ; }




		/// <summary>
		/// Sets the proxy authentication scheme.
		/// </summary>
		public void SetProxyAuthScheme(string value) { proxyAuthScheme = value; }




		/// <summary>
		/// Gets the proxy authentication scheme.
		/// </summary>
		public string GetProxyAuthScheme() { return proxyAuthScheme ; }
			



		/// <summary>
		/// Sets the proxy authentication token
		/// </summary>
		public void SetProxyAuthToken(string value) { proxyAuthToken = value; }




		/// <summary>
		/// Gets the proxy authentication token
		/// </summary>
		public string GetProxyAuthToken() { return proxyAuthToken; }




		/// <summary>
		/// Sets the proxy SSL type.
		/// </summary>
		public void SetProxySslType(string value) { proxySslType = value ; }




		/// <summary>
		/// Gets the proxy SSL type.
		/// </summary>
		public string GetProxySslType() { return proxySslType; }




		/// <summary>
		/// Sets the firewall server.
		/// </summary>
		public void SetFirewallServer(string value) { firewallServer = value; }




		/// <summary>
		/// Gets the firewall server.
		/// </summary>
		public string GetFirewallServer() { return firewallServer ; }




		/// <summary>
		/// Sets the firewall port.
		/// </summary>
		public void SetFirewallPort(int value) { firewallPort = value; }




		/// <summary>
		/// Gets the firewall port.
		/// </summary>
		public int GetFirewallPort() { return firewallPort ; }




		/// <summary>
		/// Sets the firewall user.
		/// </summary>
		public void SetFirewallUser(string value) { firewallUser = value ; }




		/// <summary>
		/// Gets the firewall user.
		/// </summary>
		public string GetFirewallUser() { return firewallUser; }	




		/// <summary>
		/// Sets the firewall password.
		/// </summary>
		public void SetFirewallPassword(string value) { firewallPassword = value ; }




		/// <summary>
		/// Gets the firewall password.
		/// </summary>
		public string GetFirewallPassword() { return firewallPassword; }




		/// <summary>
		/// Gets the firewall type.
		/// </summary>
		public string GetFirewallType() { return firewallType ; }




		/// <summary>
		/// Sets the firewall type.
		/// </summary>
		public void SetFirewallType(string value) { firewallType = value ; }




		/// <summary>
		/// Gets the output file.
		/// </summary>
		public string GetOutputFile() { return outputFile ; }




		/// <summary>
		/// Sets the output file.
		/// </summary>
		public void SetOutputFile(string value) { outputFile = value; }




		/// <summary>
		/// Gets the cookies.
		/// </summary>
		public nk GetCookies() { return cookies ; }




		/// <summary>
		/// Sets the cookies.
		/// </summary>
		public void SetCookies(nk value) { cookies = value ; }




		/// <summary>
		/// Sets the specified cookie.
		/// </summary>
		public void AddCookie(string key, string value)
		{
			cookies.R(key, value);
		}



		/// <summary>
		/// Gets the request timeout.
		/// </summary>
		public int GetTimeout() { return timeout ; }




		/// <summary>
		/// Sets the request timeout.
		/// </summary>
		public void SetTimeout(int value) { timeout = value; }




		/// <summary>
		/// Gets the content type.
		/// </summary>
		public string GetContentType() { return contentType; }




		/// <summary>
		/// Sets the content type.
		/// </summary>
		public void SetContentType(string value) { contentType = value; }




		/// <summary>
		/// Gets the request data in the following format:
		/// var1=value1&amp;var2=val2&amp;mult_var1=val3&amp;mult_var1=val4
		/// </summary>
		public string GetData() { return data ; }




		/// <summary>
		/// Sets the request data in the following format:
		/// var1=value1&amp;var2=val2&amp;mult_var1=val3&amp;mult_var1=val4
		/// </summary>
		public void SetData(string value) { ApplyData( value ) ; }




		/// <summary>
		/// Gets the request data, built from the form fields 
		/// when no data was set.
		/// </summary>
		public string GetRequestData() 
		{ 
			string requestData = ( data != null && data != "" || formFields.x() <= 0 )  ? data : BuildQueryString( formFields ) ;
			return requestData;
		}



		/// <summary>
		/// Sets the request data; a "file://" value 
		/// is loaded from the given file.
		/// </summary>
		public void ApplyData(string value)
		{ 
			if ( !StringTools.jd( value ) )
			{
				if ( Fwa.K<string, string>(value, "file://", 'Κ', 985) )
				{		
					this.data	= StringTools.C( Ek.n( value, aR.h<string>("file://", 'Ϣ', '·') ) );
				}
				else
				{
					this.data = value;
				}
			}
		}



		/// <summary>
		/// Sets the if-modified-since header.
		/// </summary>
		public void SetIfModifiedSince(string value) { ifModifiedSince = value; }




		/// <summary>
		/// Gets the if-modified-since header.
		/// </summary>
		public string GetIfModifiedSince() { return ifModifiedSince ; }




		/// <summary>
		/// Gets the option to follow redirection.
		/// </summary>
		public bool GetFollowRedirects() { return followRedirects ; }




		/// <summary>
		/// Sets the option to follow redirection.
		/// </summary>
		public void SetFollowRedirects(bool value) { followRedirects = value; }




		/// <summary>
		/// Gets the HTTP Referer header.
		/// </summary>
		public string GetReferer() { return this.referer ; }




		/// <summary>
		/// Sets the HTTP Referer header.
		/// </summary>
		public void SetReferer(string value) { this.referer = value ; }




		/// <summary>
		/// Gets the charset 
		/// </summary>
		public string GetCharset() { return this.charset ; }



		/// <summary>
		/// Sets the charset 
		/// </summary>
		public void SetCharset(string value) { this.charset = value ; }



		/// <summary>
		/// Sets the Content length for sent data
		/// </summary>
		public void SetContentLength(string value) { this.contentLength = value ; }
		#endregion
		}
}
