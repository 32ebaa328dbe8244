// The engine's per-frame, fixed-step and reset work for input, GUI, audio, particles and physics (called by Host).
namespace UnityEngine
{
	public static partial class Host
	{
		static partial void OnFrameStart(float dt)
		{
			Input.NewFrame();
			GUI.NewFrame();
			foreach (var source in Live<AudioSource>()) source.Advance(dt);
			foreach (var emitter in Live<ParticleEmitter>()) emitter.Step(dt * Time.timeScale);
		}

		static partial void OnFixedStep(float dt) => Physics.Step(dt);

		static partial void OnReset()
		{
			Input.Reset();
			GUI.Reset();
			Screen.Reset();
			LayerMask.Reset();
			Physics.Reset();
			QualitySettings.currentLevel = QualityLevel.Good;
			AudioListener.volume = 1f;
			RenderSettings.fog = false;
		}
	}
}
