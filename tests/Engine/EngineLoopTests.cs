using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Brineria.Tests.Engine
{
	[Collection("Engine")]
	public class EngineLoopTests
	{
		class Recorder : MonoBehaviour
		{
			public static readonly List<string> Calls = new List<string>();

			void Awake() { Calls.Add("Awake"); }
			void OnEnable() { Calls.Add("OnEnable"); }
			void Start() { Calls.Add("Start"); }
			void Update() { Calls.Add("Update"); }
			void LateUpdate() { Calls.Add("LateUpdate"); }
			void OnDisable() { Calls.Add("OnDisable"); }
			void OnDestroy() { Calls.Add("OnDestroy"); }

			public IEnumerator Wait(float seconds)
			{
				Calls.Add("begin");
				yield return new WaitForSeconds(seconds);
				Calls.Add("end");
			}
		}

		class Holder : MonoBehaviour
		{
			public int count;
			public Holder target;
		}

		public EngineLoopTests()
		{
			EngineLoop.Reset();
			EngineLoop.FrameStep = 0.1f;
			Recorder.Calls.Clear();
		}

		[Fact]
		public void BehaviourRunsItsMessagesInOrderAndIsNullOnceDestroyed()
		{
			var recorder = new GameObject("rec").AddComponent<Recorder>();
			Assert.Equal(new[] { "Awake", "OnEnable" }, Recorder.Calls);
			EngineLoop.RunFrames(2);
			Object.Destroy(recorder.gameObject);
			Assert.True(recorder != null);
			EngineLoop.RunFrame();
			Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "Update", "LateUpdate", "Update", "LateUpdate", "OnDisable", "OnDestroy" }, Recorder.Calls);
			Assert.True(recorder == null);
		}

		[Fact]
		public void InactiveObjectWakesOnlyWhenActivated()
		{
			var go = new GameObject("off");
			go.SetActive(false);
			go.AddComponent<Recorder>();
			EngineLoop.RunFrame();
			Assert.Empty(Recorder.Calls);
			go.SetActive(true);
			EngineLoop.RunFrame();
			Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "LateUpdate" }, Recorder.Calls);
		}

		[Fact]
		public void CoroutineResumesAfterItsWaitInGameTime()
		{
			var recorder = new GameObject("rec").AddComponent<Recorder>();
			recorder.StartCoroutine(recorder.Wait(0.25f));
			Recorder.Calls.RemoveAll(c => c != "begin" && c != "end");
			Assert.Equal(new[] { "begin" }, Recorder.Calls);
			EngineLoop.RunFrames(2);
			Assert.DoesNotContain("end", Recorder.Calls);
			EngineLoop.RunFrame();
			Assert.Contains("end", Recorder.Calls);
		}

		[Fact]
		public void InstantiateCopiesTheHierarchyAndRemapsInnerReferences()
		{
			var root = new GameObject("root");
			var child = new GameObject("child");
			child.transform.SetParent(root.transform);
			child.transform.localPosition = new Vector3(1f, 2f, 3f);
			var holder = root.AddComponent<Holder>();
			holder.count = 7;
			holder.target = child.AddComponent<Holder>();

			GameObject clone = Object.Instantiate(root);

			Assert.Equal("root(Clone)", clone.name);
			Transform cloneChild = clone.transform.Find("child");
			Assert.NotNull(cloneChild);
			Assert.Equal(new Vector3(1f, 2f, 3f), cloneChild.localPosition);
			var cloneHolder = clone.GetComponent<Holder>();
			Assert.Equal(7, cloneHolder.count);
			Assert.Same(cloneChild.GetComponent<Holder>(), cloneHolder.target);
		}

		[Fact]
		public void PlayerPrefsAreReadBackFromTheirFile()
		{
			string first = Path.Combine(Path.GetTempPath(), "brineria-prefs-" + Path.GetRandomFileName());
			string second = first + "-other";
			Application.SetPaths(null, null, first, null);
			PlayerPrefs.SetInt("level", 4);
			PlayerPrefs.SetString("name", "Brine\tria");
			PlayerPrefs.Save();
			PlayerPrefs.SetInt("unsaved", 1);

			Application.SetPaths(null, null, second, null);
			Assert.False(PlayerPrefs.HasKey("level"));
			Application.SetPaths(null, null, first, null);

			Assert.Equal(4, PlayerPrefs.GetInt("level"));
			Assert.Equal("Brine\tria", PlayerPrefs.GetString("name"));
			Assert.False(PlayerPrefs.HasKey("unsaved"));
			Directory.Delete(first, true);
		}
	}
}
