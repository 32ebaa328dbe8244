/*
 * A static event hub: each game event has a delegate type, a static event and a raise method that
 * invokes the subscribers only when at least one is attached, so raising with no listeners does
 * nothing. Emitters such as JumpEntity and OrbEntity call the raise methods. Listeners such as
 * DynamicCubeEntity add handlers in OnEnable and remove them in OnDisable. No member needs an
 * instance, despite the MonoBehaviour base.
 */
using UnityEngine;

public class GameEventManager : MonoBehaviour
{
	public delegate void OrbCollectedHandler(OrbEntity orb);
	/// <summary>
	/// Static events hold their handlers for the program's lifetime, so a subscriber that never
	/// unsubscribes stays referenced and is still called after it is disabled.
	/// </summary>
	public static event OrbCollectedHandler onOrbCollected;
	public static void CollectOrb(OrbEntity orb)
	{
		if(onOrbCollected != null)
		{
			onOrbCollected.Invoke(orb);
		}
	}

	public delegate void BumpHandler(BumperEntity bump);
	public static event BumpHandler onBump;
	public static void Bump(BumperEntity bump)
	{
		if(onBump != null)
		{
			onBump.Invoke(bump);
		}
	}

	public delegate void DashHandler();
	public static event DashHandler onDash;
	public static void Dash()
	{
		if(onDash != null)
		{
			onDash.Invoke();
		}
	}

	public delegate void JumpEnteredHandler(JumpEntity jump);
	public static event JumpEnteredHandler onJumpEntered;
	public static void EnterJump(JumpEntity jump)
	{
		if(onJumpEntered != null)
		{
			onJumpEntered.Invoke(jump);
		}
	}

	public delegate void JumpExitHandler();
	public static event JumpExitHandler onJumpExit;
	public static void ExitJump()
	{
		if(onJumpExit != null)
		{
			onJumpExit.Invoke();
		}
	}

	public delegate void VehicleDestroyedHandler(VehicleEntity vehicle, Vector3 point, Vector3 normal, Vector3 velocity);
	public static event VehicleDestroyedHandler onVehicleDestroyed;
	public static void VehicleDestroyed(VehicleEntity vehicle, Vector3 point, Vector3 normal, Vector3 velocity)
	{
		if(onVehicleDestroyed != null)
		{
			onVehicleDestroyed.Invoke(vehicle, point, normal, velocity);
		}
	}

	public delegate void DynamicCubeDestroyedHandler();
	public static event DynamicCubeDestroyedHandler onDynamicCubeDestroyed;
	public static void DynamicCubeDestroyed()
	{
		if(onDynamicCubeDestroyed != null)
		{
			onDynamicCubeDestroyed.Invoke();
		}
	}

	public delegate void BeatHandler();
	/// <summary>
	/// Each enabled DynamicCubeEntity reacts to this with one move attempt.
	/// </summary>
	public static event BeatHandler onBeat;
	public static void Beat()
	{
		if(onBeat != null)
		{
			onBeat.Invoke();
		}
	}

	public delegate void BoosterCollectedHandler(BoosterEntity booster);
	public static event BoosterCollectedHandler onBoosterCollected;
	public static void CollectBooster(BoosterEntity booster)
	{
		if(onBoosterCollected != null)
		{
			onBoosterCollected.Invoke(booster);
		}
	}
	public delegate void HitHandler();
	public static event HitHandler onHit;
	public static void Hit()
	{
		if (onHit != null)
		{
			onHit.Invoke();
		}
	}
}
