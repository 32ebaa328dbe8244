/*
 * Lazily created singleton that queues TextMessage objects under a MessageManager scene object and
 * shows one at a time. Message's static completion event clears the current message and shows the
 * next.
 */
using UnityEngine;
using System.Collections;

public class MessageManager {
	private static MessageManager _instance;

	private ArrayList _queue;
	private Message _currentMessage;
	
	private Transform container;
	
	public MessageManager() {
		// Only the first construction becomes the instance and subscribes; later ones return with
		// no queue, so callers go through Instance.
		if(_instance != null) return;
		_instance = this;
		Construct();
	}
	
	private void Construct() {
		_queue = new ArrayList();
		
		Message.onMessageComplete += new Message.MessageCompleteHandler(OnMessageComplete);
	}
	
	private void HideAll() {
		if(_currentMessage != null) {
			_currentMessage.Hide();
		}
	}
	
	private void ShowNext() {
		// _currentMessage is cleared by OnMessageComplete and when the container is rebuilt, so a
		// message that never completes blocks the queue until then.
		if(_queue.Count > 0 && _currentMessage == null) {
			_currentMessage = (Message)_queue[0];
			_currentMessage.gameObject.SetActiveRecursively(true);
			_currentMessage.Show();
			_queue.RemoveAt(0);
		}
	}
	
	private void OnMessageComplete(Message message) {
		_currentMessage = null;
		ShowNext();
	}
	
	public void AddMessage(string msg, float time, AudioClip audioClip, TextMessage.MODE mode, bool respectQueue = true) {
		// By Unity's null check the container also reads null after being destroyed, and the queue
		// and current message are then reset.
		if(container == null) {
			container = new GameObject("MessageManager").transform;
			_queue.Clear();
			_currentMessage = null;
		}
		
		GameObject go = new GameObject("Message");
		go.transform.parent = container;
		TextMessage t = (TextMessage)go.AddComponent("TextMessage");
		t.Build(msg, time, audioClip, mode);
		go.SetActiveRecursively(false);
		
		StoreMessage(t, respectQueue);
	}
	
	private void StoreMessage(Message message, bool respectQueue) {
		if (respectQueue) {
			_queue.Add(message);
		}
		else {
			// The message goes to the front but doesn't interrupt one already showing.
			_queue.Insert(0, message);
		}
		
		ShowNext();
	}
	
	public static MessageManager Instance {
      get {
          if(_instance == null) new MessageManager();
          return _instance;
      }
  	}
}
