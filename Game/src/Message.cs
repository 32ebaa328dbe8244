/*
 * Base for queued messages: a static event announces completion, which Hide raises, and subclasses
 * override Show and Hide.
 */
using UnityEngine;

public class Message : MonoBehaviour {
	public delegate void MessageCompleteHandler(Message message);
	public static event MessageCompleteHandler onMessageComplete;
	
	public static void MessageComplete(Message message) {
		if (onMessageComplete != null) onMessageComplete(message);
	}
	
	public virtual void Show() {}
	
	public virtual void Hide() {
		MessageComplete(this);
	}
}
