/*
 * Initializes Chartboost at scene start with the credentials of the first entry matching the
 * running platform, picking debug or release values from the temporary "Debug" flag; nothing
 * happens when "EnableChartboost" is off or no entry matches.
 */
using UnityEngine;
using Beltalix;
using Beltalix.uFuga;

public class ChartboostCreator : MonoBehaviour
{

	[System.Serializable]
	public class ChartboostItem
	{
		public ProgramEdition.PLATFORMS platform;

		public string id;
		public string signature;
		public string idDebug;
		public string signatureDebug;


		public string GetID()
		{
			if(Storage.temporary.GetBool("Debug"))
			{
				return idDebug;
			}

			return id;
		}

		public string GetSignature()
		{
			if(Storage.temporary.GetBool("Debug"))
			{
				return signatureDebug;
			}

			return signature;
		}
	}

	public ChartboostItem[]		items;

	void Start()
	{
		if(!Storage.temporary.GetBool("EnableChartboost"))
		{
			return;
		}

		foreach(ChartboostItem item in items)
		{
			if(item.platform == ProgramEdition.platform)
			{
				uDebug.Info("Chartboost ( " + item.platform + " ) ID: " + item.GetID());
				ChartboostBinding.Initialize(item.GetID(), item.GetSignature());
				
				// Returning here means later entries for the same platform are ignored.
				return;
			}
		}
	}

}
