/*
 * REST client whose GET and POST calls return enumerators to be stepped, reporting each response
 * through a listener callback.
 */
using System.Collections;
using System.Collections.Generic;


namespace SwrveUnity.REST
{
	public interface IRESTClient
	{
		IEnumerator Get(string url, System.Action<RESTResponse> listener);
		IEnumerator Post(string url, byte[] encodedData, Dictionary<string, string> headers, System.Action<RESTResponse> listener);
	}
}
