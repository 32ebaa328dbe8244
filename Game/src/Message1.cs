/*
 * Shows, one at a time from a queue, two kinds of banner: a triangle delivery banner with count
 * and score, and a text record banner. Show and Message enqueue an item and call Next, which
 * starts that item's coroutine. The coroutine keeps _isShowing true until its animation ends, then
 * hides everything and calls Next again. The side lines are placed by SetLinePos, which iTween
 * ValueTo calls with values from 0 to 2.
 */
using UnityEngine;
using System.Collections;

public class Message1 : MonoBehaviour {
	/// <summary>
	/// An isRecord item uses msg, length and playSound; any other item uses triangles and score.
	/// </summary>
	public class QueueItem {
		public bool isRecord;
		
		public int triangles;
		public int score;
		
		public string msg;
		public float length;
		public bool playSound = true;
	}
	
	public Transform leftLines;
	public Transform rightLines;
	public Transform triangles;
	public Transform message;
	public SpriteText messageTop;
	public SpriteText messageCenter;
	
	public SpriteText scoreName;
	public SpriteText score;
	
	public AudioClip[] highscoreSounds;
	
	private ArrayList _queue;
	private bool _isShowing;
	
	private void Awake() {
		_queue = new ArrayList();
		scoreName.Text = Beltalix.LanguageManager.Instance.GetText("deliveryScoreName").ToUpper();
		// Parks the lines at their starting spread before everything is hidden.
		SetLinePos(0);
		HideAll();
	}
	
	private void HideAll() {
		leftLines.gameObject.SetActiveRecursively(false);
		rightLines.gameObject.SetActiveRecursively(false);
		triangles.gameObject.SetActiveRecursively(false);
		message.gameObject.SetActiveRecursively(false);
	}
	
	private void Next() {
		// StartCoroutine runs the coroutine up to its first yield at once, so _isShowing is
		// already true when the loop checks again, and each call starts no more than one item.
		while(_queue.Count > 0 && !_isShowing) {
			QueueItem item = (QueueItem)_queue[0];
			
			if(item.isRecord) {
				ShowMessage(item.msg, item);
			}
			else {
				ShowTriangles(item.triangles, item.score, item);
			}
			
			// An item with zero or fewer triangles is still removed but shows nothing, so the
			// next item is tried at once.
			_queue.RemoveAt(0);
		}
	}
	
	public void Show(int numTriangles, int numScore) {
		QueueItem item = new QueueItem();
		item.isRecord = false;
		item.triangles = numTriangles;
		item.score = numScore;
		
		_queue.Add(item);
		Next();
	}
	
	private void ShowTriangles(int numTriangles, int numScore, QueueItem item) {
		if(numTriangles <= 0) return;
		
		HideAll();
		StopCoroutine("StartAnimation");
		StopCoroutine("RecordAnimation");
		iTween.Stop(leftLines.gameObject);
		iTween.Stop(rightLines.gameObject);
		iTween.Stop(triangles.gameObject);
		iTween.Stop(message.gameObject);
		
		score.Text = ""+numScore;
		
		if(numTriangles == 1) {
			// One triangle takes the singular text, and any other count takes the plural.
			messageTop.Text = "" + numTriangles + " " + Beltalix.LanguageManager.Instance.GetText("deliverySingleTriangle").ToUpper();
		}
		else {
			messageTop.Text = "" + numTriangles + " " + Beltalix.LanguageManager.Instance.GetText("deliveryMultipleTriangles").ToUpper();
		}
		// Picks a center text by count band; above 22 the last band's text.
		if(numTriangles <= 2) {
			messageCenter.Text = Beltalix.LanguageManager.Instance.GetText("deliveryMessage1").ToUpper();
		}
		else if(numTriangles <= 4) {
			messageCenter.Text = Beltalix.LanguageManager.Instance.GetText("deliveryMessage2").ToUpper();
		}
		else if(numTriangles <= 7) {
			// Example: 5 triangles fails the 2 and 4 checks and lands here.
			messageCenter.Text = Beltalix.LanguageManager.Instance.GetText("deliveryMessage3").ToUpper();
		}
		else if(numTriangles <= 11) {
			messageCenter.Text = Beltalix.LanguageManager.Instance.GetText("deliveryMessage4").ToUpper();
		}
		else if(numTriangles <= 16) {
			messageCenter.Text = Beltalix.LanguageManager.Instance.GetText("deliveryMessage5").ToUpper();
		}
		else if(numTriangles <= 22) {
			messageCenter.Text = Beltalix.LanguageManager.Instance.GetText("deliveryMessage6").ToUpper();
		}
		else {
			messageCenter.Text = Beltalix.LanguageManager.Instance.GetText("deliveryMessage7").ToUpper();
		}
		
		StartCoroutine(StartAnimation(item));
	}
	
	/// <summary>
	/// Timeline: the lines slide in and back out in one 2-second ValueTo from 0 to 2; at 0.25s the
	/// triangles pop in, at 0.95s they shrink as the message pops in, at 1.65s the message shrinks,
	/// and at 3.65s everything is hidden and the next item starts.
	/// </summary>
	private IEnumerator StartAnimation(QueueItem item) {
		_isShowing = true;
		leftLines.gameObject.SetActiveRecursively(true);
		rightLines.gameObject.SetActiveRecursively(true);
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to",2,"time",2.0f,"easetype","linear","onupdate","SetLinePos"));
		
		yield return new WaitForSeconds(0.25f);
		triangles.transform.localScale = Vector3.zero;
		triangles.gameObject.SetActiveRecursively(true);
		
		iTween.ScaleTo(triangles.gameObject, iTween.Hash("scale", Vector3.one,"delay",0.0f, "time",0.25f,"easetype","easeOutBack"));
		
		yield return new WaitForSeconds(0.7f);
		iTween.ScaleTo(triangles.gameObject, iTween.Hash("scale", Vector3.zero,"delay",0.0f, "time",0.25f,"easetype","easeInBack"));
		
		message.transform.localScale = Vector3.zero;
		message.gameObject.SetActiveRecursively(true);
		iTween.ScaleTo(message.gameObject, iTween.Hash("scale", Vector3.one,"delay",0.0f, "time",0.25f,"easetype","easeOutBack"));
		
		yield return new WaitForSeconds(0.7f);
		iTween.ScaleTo(message.gameObject, iTween.Hash("scale", Vector3.zero,"delay",0.0f, "time",0.25f,"easetype","easeInBack"));
		yield return new WaitForSeconds(2.0f);
		
		HideAll();
		
		_isShowing = false;
		
		Next();
	}
	
	/// <summary>
	/// length is the record's time on screen in seconds; the whole record takes length plus 2.25
	/// seconds, so 3 gives 5.25.
	/// </summary>
	public void Message(string msg, bool playSound, float length) {
		QueueItem item = new QueueItem();
		item.isRecord = true;
		item.msg = msg;
		item.playSound = playSound;
		item.length = length;
		
		_queue.Add(item);
		Next();
	}
	
	private void ShowMessage(string msg, QueueItem item) {
		HideAll();
		StopCoroutine("StartAnimation");
		StopCoroutine("RecordAnimation");
		iTween.Stop(leftLines.gameObject);
		iTween.Stop(rightLines.gameObject);
		iTween.Stop(triangles.gameObject);
		iTween.Stop(message.gameObject);
		
		messageCenter.Text = msg.ToUpper();
		
		StartCoroutine(RecordAnimation(item));
	}
	
	/// <summary>
	/// The lines move in two ValueTo calls, 0 to 1 on entry and 1 to 2 before the message shrinks,
	/// so they hold at the center for the record's length.
	/// </summary>
	private IEnumerator RecordAnimation(QueueItem item) {
		_isShowing = true;
		
		if(item.playSound) {
			AudioManager.Instance.Play("highscore", highscoreSounds);
		}
	
		leftLines.gameObject.SetActiveRecursively(true);
		rightLines.gameObject.SetActiveRecursively(true);
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to",1,"time",1.0f,"easetype","linear","onupdate","SetLinePos"));
		
		yield return new WaitForSeconds(0.25f);
		
		message.transform.localScale = Vector3.zero;
		message.gameObject.SetActiveRecursively(true);
		iTween.ScaleTo(message.gameObject, iTween.Hash("scale", Vector3.one,"delay",0.0f, "time",0.25f,"easetype","easeOutBack"));
		
		yield return new WaitForSeconds(item.length - 0.5f);
		
		iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 2,"time",1.0f,"easetype","linear","onupdate","SetLinePos"));
		yield return new WaitForSeconds(0.5f);
		
		iTween.ScaleTo(message.gameObject, iTween.Hash("scale", Vector3.zero,"delay",0.0f, "time",0.25f,"easetype","easeInBack"));
		yield return new WaitForSeconds(2.0f);
		
		HideAll();
		
		_isShowing = false;
		Next();
	}
	
	public SpriteText GetMessage() {
		return messageCenter;
	}
	
	/// <summary>
	/// Started by name, so a second change stops the first one still waiting.
	/// </summary>
	public void ChangeCurrentMessage(string msg) {
		StopCoroutine("InternalChangeCurrentMessage");
		StartCoroutine("InternalChangeCurrentMessage", msg);
	}
	
	/// <summary>
	/// The text is swapped at 0.25s, when the shrink has finished, and then regrown.
	/// </summary>
	private IEnumerator InternalChangeCurrentMessage(string msg) {
		iTween.ScaleTo(message.gameObject, iTween.Hash("scale", Vector3.zero,"delay",0.0f, "time",0.25f,"easetype","easeInBack"));
		yield return new WaitForSeconds(0.25f);
		
		messageCenter.Text = msg.ToUpper();
		
		iTween.ScaleTo(message.gameObject, iTween.Hash("scale", Vector3.one,"delay",0.0f, "time",0.25f,"easetype","easeOutBack"));
	}
	
	/// <summary>
	/// From 0 to 1 the lines slide in, and from 1 to 2 they carry across to the other side, with an
	/// offset of 20 times (1 - pos)^4. Example: pos 0 puts left at -22 and right at 22, 0.5 gives
	/// -3.25 and 3.25, 1 meets at -2 and 2, 1.5 gives -0.75 and 0.75, and 2 ends at 18 and -18.
	/// </summary>
	private void SetLinePos(float pos) {
		float x = 1.0f - Mathf.Pow(1.0f - pos, 4.0f);
			
		x = 1 - x;
		x *= 20;
		
		if(pos < 1) {
			leftLines.transform.localPosition = new Vector3(-x - 2, 0, 0);
			rightLines.transform.localPosition = new Vector3(x + 2, 0, 0);
		}
		else {
			leftLines.transform.localPosition = new Vector3(x - 2, 0, 0);
			rightLines.transform.localPosition = new Vector3(-x + 2, 0, 0);
		}
	}
}
