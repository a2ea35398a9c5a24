using UnityEngine;

public class TriggerProxyBehaviour:MonoBehaviour
{
	public string[] tagFilter;
	public GameObject notifyObject;
	
	void OnTriggerEnter(Collider other)
	{
		// A null or empty filter lets every tag through; otherwise the collider's tag must be
		// listed exactly.
		if(tagFilter!=null && tagFilter.Length>0 && System.Array.IndexOf(tagFilter, other.tag)==-1)
			return;
		
		if(notifyObject)
			notifyObject.SendMessage("OnProxyTriggerEnter", other);
		else
			SendMessageUpwards ("OnProxyTriggerEnter", other);
	}
}
