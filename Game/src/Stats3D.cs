/*
 * Builds a vertical list of statistic rows: one per ship plus a combined "allships" total, then
 * fixed overall and session stats. Empty strings in the list leave blank gaps. Each row is a
 * prefab instance driven through SendMessage calls: NoRecords on creation, then SetName and
 * SetValue on every update. Rows are refreshed on every Show and the scroll is reset to the top.
 * _statCounter counts rows and gaps alike, and sets both each row's position and the drag range.
 */
using UnityEngine;
using System.Collections;

public class Stats3D : Menu3DState {

	public Header3D header;
	public Transform windowLine;
	public Transform windowButton;
	/// <summary>
	/// Row height: row n sits at y = -0.5n in the container.
	/// </summary>
	private float _statsHeight = 0.5f;
	private float _windowHeight = 0;
	private ArrayList _buttons;

	public WindowButton btnReturn;
	public Transform statsPostPrefab;
	public Transform container;
	public IOSDragger dragger;

	public Popup popup;

	private int _statCounter;
	private ArrayList _internalStatPosts;



	public class InternalStatPost
	{
		public string id;
		public Transform transform;
	}

	public Transform renderTexture;
	private Transform _renderTexture;
	private bool _isEnabled = true;

	protected override void Init()
	{
		header.SetHeader(Beltalix.LanguageManager.Instance.GetText("statsSubtitle"));
		btnReturn.SetText(Beltalix.LanguageManager.Instance.GetText("btnReturn"));
		btnReturn.Setup(this, "OnReturn");
		btnReturn.isBackButton = true;
		_buttons = new ArrayList();
		_buttons.Add(btnReturn);

		_internalStatPosts = new ArrayList();
		ArrayList allStats = new ArrayList();

		if(ShipList.Instance.GetAll() != null)
		{
			foreach (ShipList.Ship ship in ShipList.Instance.GetAll())
			{
				allStats.Add(ship.id);
				string shipText = Beltalix.LanguageManager.Instance.GetText("stats_ship");
				// Fills the "%name%" placeholder with the ship's localized name and registers it
				// as "stats_" plus the ship id, the key UpdateStat reads.
				shipText = shipText.Replace( "%name%", Beltalix.LanguageManager.Instance.GetText(ship.id + "Name") );
				Beltalix.LanguageManager.Instance.AddText("stats_" + ship.id, shipText);
			}

			int sum = 0;
			foreach (ShipList.Ship ship in ShipList.Instance.GetAll())
			{
				// Each ship's best value must parse as an int, or int.Parse throws and Init stops.
				sum += int.Parse(Beltalix.StatsManager.Instance.GetBest(ship.id));
			}
			// The sum is stored as its own stat, "allships", so it can be listed like any other.
			Beltalix.StatsManager.Instance.Set("allships", sum, Beltalix.StatsManager.TYPE.ABSOLUTE, Beltalix.StatsManager.SORT.HIGH);
			allStats.Add("allships");
		}

		// An empty string marks a blank gap in the list.
		allStats.Add(string.Empty);
		allStats.Add("totalTime");
		allStats.Add("topSpeed");
		allStats.Add("totalPickups");
		allStats.Add("totalJumps");
		allStats.Add("totalSessions");
		allStats.Add(string.Empty);
		allStats.Add("sessionTime");
		allStats.Add("sessionPickups");
		allStats.Add("sessionJumps");
		allStats.Add("sessionTrianglesInJump");
		allStats.Add("sessionPickupsAtCrash");

		foreach (string stat in allStats)
		{
			if(stat == string.Empty)
			{
				AddSpace();
			}
			else
			{
				AddStat(stat);
			}
		}

		// Drag range grows with rows: with 20 counted rows the top bound is 0.5 * 2 * 20 - 8.5 =
		// 11.5; with 8 or fewer, Mathf.Max keeps it at 0.
		dragger.yBounds = new Vector2(0, Mathf.Max(0, _statsHeight*2*_statCounter - 8.5f));
	}

	private void AddStat(string id)
	{
		Transform stat = (Transform)Instantiate(statsPostPrefab);
		stat.parent = container;
		stat.localPosition = new Vector3(0, -_statsHeight*_statCounter, 0);
		stat.rotation = container.rotation;

		// NoRecords is sent before UpdateStat fills in the real name and value.
		stat.SendMessage("NoRecords");

		foreach (Transform tr in stat)
		{
			tr.gameObject.layer = container.gameObject.layer;
		}

		InternalStatPost isp = new InternalStatPost();
		isp.id = id;
		isp.transform = stat;
		_internalStatPosts.Add(isp);
		UpdateStat(isp);
		// Counted after placement, so the first row sits at y = 0.
		_statCounter++;
	}

	private void AddSpace()
	{
		// A gap only advances the counter, leaving one row height empty.
		_statCounter ++;
	}

	public override void SetPathPercent(float value, bool returning)
	{
		// Shifts the path value 0.2 ahead when entering and 0.2 back when returning before the
		// base class applies it.
		if(!returning)
		{
			value += 0.2f;
		}
		else
		{
			value -= 0.2f;
		}
		base.SetPathPercent(value, returning);
	}

	public override void Disabled()
	{
		_isEnabled = false;
		foreach (WindowButton wb in _buttons)
		{
			wb.Disable();
		}
	}

	public override void Enabled()
	{
		_isEnabled = true;
		foreach (WindowButton wb in _buttons)
		{
			wb.Enable();
		}
	}

	private void UpdateAllStats()
	{
		foreach( InternalStatPost isp in _internalStatPosts)
		{
			UpdateStat(isp);
		}
	}

	public void UpdateStat(InternalStatPost isp)
	{
		// The name comes from "stats_" plus the id, upper-cased, and the value is the stat's best
		// as returned by StatsManager.
		isp.transform.SendMessage("SetName", Beltalix.LanguageManager.Instance.GetText("stats_" + isp.id).ToUpper());
		isp.transform.SendMessage("SetValue", Beltalix.StatsManager.Instance.GetBest(isp.id));
	}

	public override void Show()
	{
		foreach (Transform child in transform)
		{
			if(child.name != "DoNotHide")
				child.gameObject.SetActiveRecursively(true);
		}

		if(_renderTexture == null)
		{
			_renderTexture = (Transform)Instantiate(renderTexture);
			_renderTexture.parent = transform;
			_renderTexture.localPosition = Vector3.zero;
			_renderTexture.localRotation = Quaternion.identity;
		}

		UpdateAllStats();

		// The list jumps back to the top on every Show.
		dragger.JumpToPosition(Vector2.zero, false);

		base.Show();
	}

	public override void Hide()
	{
		foreach (Transform child in transform)
		{
			if(child.name != "DoNotHide")
				child.gameObject.SetActiveRecursively(false);
		}

		if(_renderTexture != null)
		{
			DestroyImmediate(_renderTexture.gameObject);
			_renderTexture = null;
		}
		base.Hide();
	}

	private void OnReturn()
	{
		if(!_isEnabled) return;

		_manager.LeaveState();
	}
}
