/*
 * Instantiates the afterburner prefab under each container, starting every copy turned off, and
 * applies timed ON, OFF and BOOST commands to all of them together. AddToQueue appends commands,
 * and Update fires at most one per frame, in insertion order. A BOOST command also shakes the
 * follow camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AfterburnerController : MonoBehaviour 
{
	public Transform[] afterburners;
	public Transform afterburnerInstance;

	public enum TYPE
	{
		ON,
		OFF,
		BOOST
	}

	public class Queue
	{
		public TYPE type;
		public float time;
	}

	private Afterburner[] _afterburners;

	private List<Queue> _queue = new List<Queue>();
	
	private float _timer;

	void Awake () 
	{
		Build(afterburnerInstance, afterburners);
	}

	public void Build(Transform prefab, Transform[] containers)
	{
		_afterburners = new Afterburner[containers.Length];
		for (int i = 0; i < containers.Length; i++) 
		{
			Transform go = (Transform)Instantiate(prefab);
			go.parent = containers[i];
			go.localPosition = Vector3.zero;

			// Each copy stays off until a queued ON command reaches it.
			Afterburner script = (Afterburner)go.GetComponent("Afterburner");
			script.TurnOff();
			_afterburners[i] = script;
		}
	}

	void Update()
	{
		if(_queue.Count > 0)
		{
			// The timer is not reset between entries, so queued times count from the first update
			// with a non-empty queue or the last ClearQueue, not from the previous entry.
			_timer += Time.deltaTime;
			// Only the head entry is checked. An entry with an earlier time placed behind a later
			// one waits until the later one has fired.
			if(_timer >= _queue[0].time)
			{
				ChangeType(_queue[0].type);
				_queue.RemoveAt(0);
			}
		}
	}

	public void AddToQueue(TYPE type, float time)
	{
		Queue queue = new Queue();
		queue.type = type;
		queue.time = time;

		_queue.Add(queue);
	}

	void ChangeType(TYPE type)
	{
		foreach(Afterburner b in _afterburners)
		{
			switch(type)
			{
				case TYPE.ON:
					b.TurnOn();
					break;
				case TYPE.OFF:
					b.TurnOff();
					break;
				case TYPE.BOOST:
					b.Boost();
					break;
			}
		}
		
		if(type == TYPE.BOOST)
		{
			FollowCam2D.Instance.Shake(0.9f, 0.15f);
		}
	}

	public void ClearQueue()
	{
		// Replaces the list rather than clearing it, and restarts the shared timer.
		_queue = new List<Queue>();
		_timer = 0;
	}
}
