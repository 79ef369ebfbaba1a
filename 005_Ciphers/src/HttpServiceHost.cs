using MelmeTro;

namespace Ciphers {
	internal sealed class HttpServiceHost : MIRORELHttpService {
		
		public object GetRequest() {
			
			WebHostSession frs = this.GetSession();
			if ((frs == null)) {
				return null;
			}
			RequestWrapper fpolicy = ((RequestWrapper)(frs.GetRequestWrapper()));
			if ((fpolicy == null)) {
				return null;
			}
			return fpolicy.GetInner();
		}
		
		public object GetResponse() {
			IServiceHost frs = this.GetSession();
			if ((frs == null)) {
				return null;
			}
			AssemblyResolver fpolicy = ((AssemblyResolver)(((WebHostSession)(frs)).GetResponseWrapper()));
			if ((fpolicy == null)) {
				return null;
			}
			return fpolicy.GetInner();
		}
		
		public object GetContext() {
			object frs = this.GetSession();
			if ((frs as WebHostSession == null)) {
				return null;
			}
			return ((WebHostSession)(frs)).GetHttpContext();
		}
		
		private WebHostSession GetSession() {
			if ((ConfigurationStore.GetCurrent() == null)) {
				return null;
			}
			return ((WebHostSession)(ConfigurationStore.GetCurrent()));
		}
	}
}
