namespace SqlFunctions {
	using System;
	internal sealed class ProxySettings : CloneableBase {
		private bool connected = false;
		private string authorization = "";
		private string host = "";
		private string password = "";
		private int port = 0;
		private int proxyType = 0;
		private string user = "";
		private bool autoDetect = false;
		private string noProxy = "";
		private string proxyScheme = "";
		private bool allowFallback = true;
		public ProxySettings() {
		}
		public string GetAuthorization() {
			return authorization;
		}
		public string GetHost() {
			return host;
		}
		public string GetPassword() {
			return password;
		}
		public int GetPort() {
			return port;
		}
		public int GetProxyType() {
			return proxyType;
		}
		public string GetUser() {
			return user;
		}
		public bool GetConnected() {
			return connected;
		}
		public bool GetAutoDetect() {
			return autoDetect;
		}
		public string GetNoProxy() {
			return noProxy;
		}
		public string GetProxyScheme() {
			return proxyScheme;
		}
		public void SetAuthorization(string value) {
			if (connected) {
				throw new AuthException(211, "Cannot change Firewall Authorization while connected.");
			}
			authorization = value != null ? value : "";
		}
		public void SetHost(string value) {
			if (connected) {
				throw new AuthException(211, "Cannot change Firewall Host while connected.");
			}
			host = value != null ? value : "";
		}
		public void SetPassword(string value) {
			if (connected) {
				throw new AuthException(211, "Cannot change Firewall Password while connected.");
			}
			password = value != null ? value : "";
			UpdateAuthorization();
		}
		public void SetPort(int value) {
			if (connected) {
				throw new AuthException(211, "Cannot change Firewall Port while connected.");
			}
			port = value;
		}
		public void SetProxyType(int value) {
			if (connected) {
				throw new AuthException(211, "Cannot change Firewall Type while connected.");
			}
			proxyType = value;
			if (port == 0 && value != 0) {
				port = value == 1 ? 80 : 1080;
			}
		}
		public void SetUser(string value) {
			if (connected) {
				throw new AuthException(211, "Cannot change Firewall User while connected.");
			}
			user = value != null ? value : "";
			UpdateAuthorization();
		}
		public void SetAutoDetect(bool value) {
			if (connected) {
				throw new AuthException(211, "Cannot change Firewall AutoDetect while connected.");
			}
			autoDetect = value;
		}
		public void SetNoProxy(string value) {
			noProxy = value;
		}
		public void SetProxyScheme(string value) {
			proxyScheme = value;
		}
		private void UpdateAuthorization() {
			ByteEncoder encoder;
			if (user.Length == 0 && password.Length == 0) {
				authorization = "";
			} else {
				encoder = new ByteEncoder(null, new object());
				encoder.A = 1;
				encoder.m(65535);
				encoder.R(ByteUtils.wy(user + ":" + password));
				try {
					encoder.D(2);
				} catch (AuthException) {
				}
				authorization = ByteUtils.wC(encoder.a());
			}
		}
		public bool GetAllowFallback() {
			return allowFallback;
		}
		public void SetAllowFallback(bool value) {
			allowFallback = value;
		}
		public void SetConnected(bool value) {
			connected = value;
		}
	}
}
