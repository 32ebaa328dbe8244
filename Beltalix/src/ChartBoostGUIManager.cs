using UnityEngine;

public class ChartBoostGUIManager : MonoBehaviour
{
	private void OnGUI()
	{
		float startX = 5,
		startY = startX,	// each element will add this value to startY as they are rendered
		width;
		// Either side reaching 960 counts, so portrait and landscape get the same button size.
		float height = ( Screen.width >= 960 || Screen.height >= 960 ) ? 80 : 40;
		// Each button sits addY below the last, leaving a 10 pixel gap; on small screens 40 + 10
		// puts the rows at y 5, 55 and 105.
		float addY = height + 10;
		
		// logic below will detect the screen size and resize the buttons below accordingly. tablet and desktops should have a large amount of screen real estate to play with
		// so larger buttons are shown.
		if( Screen.width >= 960 || Screen.height >= 960 )
			width = 320;
		else
			width = 160;
		
		
		// init Chartboost
		if( GUI.Button( new Rect( startX, startY, width, height ), "Init" ) )
		{
			ChartBoostBinding.init( "YOUR_APP_ID", "YOUR_APP_SIGNATURE" );
		}
		
		
		// show an interstitial
		if( GUI.Button( new Rect( startX, ( startY += addY ), width, height ), "Load Interstitial" ) )
		{
			ChartBoostBinding.loadInterstitial( null );
		}
		
		
		// show all the more apps
        if( GUI.Button( new Rect( startX, ( startY += addY ), width, height ), "Load More Apps" ) )
		{		
			ChartBoostBinding.loadMoreApps();
		}
    }
}
