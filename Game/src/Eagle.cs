/*
 * A vehicle that shifts the follow camera once through Offset on its second update loop, then
 * always defers to the base loop.
 */
using UnityEngine;

public class Eagle : VehicleEntity {
	private int _perkSetupCounter = 0;
	private bool _doPerkSetup = true;
	
	public override void UpdateLoop()
	{
		_perkSetupCounter++;
		
		// The counter makes the shift happen on the second call rather than the first, and the
		// flag keeps it to one time.
		if(_perkSetupCounter > 1 && _doPerkSetup)
		{
			GameObject cameraController = GameObject.Find("CameraContainer");
		
			FollowCam2D script = (FollowCam2D)cameraController.GetComponent("FollowCam2D");
			if(script != null)
			{
				float offset = 0.5f;
				script.Offset(0, -offset,offset, 0, 0);
			}
			
			_doPerkSetup = false;
		}
		
		base.UpdateLoop();
	}
}
