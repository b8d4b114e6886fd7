/*
 * Drives scripted dialogue for each scene. On every scene load it collects the sheet rows whose
 * Scene value matches the current scene number, then steps through them by index. ReadLine applies
 * a row's frame and trigger, PlayDialogue plays that row's slice of audio and shows its text, and
 * Update counts down timers to move on to the next row. Pause, Suspend and Input let outside code
 * halt playback or answer a row that waits for an actor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;

namespace NorsaRa.AvaAndTrix {
	public class DialogueManager_2 : MonoBehaviour {

		/// <summary>
		/// Set by the first instance in Awake. Any later instance removes its own component and
		/// leaves this one in place.
		/// </summary>
		public static DialogueManager_2 Instance;

		[FormerlySerializedAs("File")]
		[SerializeField] private Dialogen_2 _file;

		[FormerlySerializedAs("audioSource")] [SerializeField] private AudioSource _audioSource;
		[FormerlySerializedAs("audioDB")] [SerializeField] private DialogueDatabase _audioDB;

		private List<Dialogen_2Data> _currentSceneData;
		private bool _paused = false;
		private string _expectingInputFrom = "";
		private bool _playingAudio;
		private bool _suspended;
		private bool _startedAudio;

		public enum DialogueState {waitfornextline = 0, pause = 1, input = 2, ready = 3}
		public DialogueState State = DialogueState.ready;
		
		private int _currentScene;
		private int _sheetLineNum;
		private int _frameOnInput;
		private float _timeRemaining;

		private void Awake() {
			if(Instance != null) {
				DestroyImmediate(this);
				return;
			}

			Instance = this;
		}

		private void Start() {
			SceneManager.sceneLoaded += SceneLoaded;
			// The handler is called by hand here so that the scene already open at start is also
			// loaded. It ignores both arguments.
			SceneLoaded(new Scene(), LoadSceneMode.Single);
		}
		
		private void OnDestroy() {
			SceneManager.sceneLoaded -= SceneLoaded;
		}


		private void SceneLoaded(Scene loadedScene, LoadSceneMode loadSceneMode) {

			// GetInt returns 0 for a missing key, so an unset key also clears the suspension.
			if (PlayerPrefs.GetInt("restartExperiment") == 0)
				_suspended = false;
			
			if (!SceneInfo.Instance)
				return;

			_audioSource.Pause();
			_paused = false;
			
			if (_currentSceneData != null) {
				_currentSceneData.Clear();
			} else {
				_currentSceneData = new List<Dialogen_2Data>();
			}
			
			_currentScene = SceneInfo.Instance.GetSceneNum();
			for (int i = 0; i < _file.dataArray.Length; i++) {
				// Scene is stored as text, so scene 3 matches the value "3" but not "03".
				if (_file.dataArray[i].Scene == _currentScene.ToString()) {
					_currentSceneData.Add(_file.dataArray[i]);
				}
			}

			_audioSource.Stop();
			_sheetLineNum = 0;
			// The first row is read after a 0.2 second delay rather than at once.
			Invoke("ReadLine", 0.2f);
			_startedAudio = false;
			_playingAudio = false;
			Debug.Log("Scene " + _currentScene + ", lines: " + _currentSceneData.Count);
		}

		private void Update() {

			if (_paused)
				return;
			// _startedAudio records that the source really began playing. Until it does, Play is
			// retried every frame while _playingAudio is set.
			if (_audioSource.isPlaying)
				_startedAudio = true;
			if(_playingAudio && !_startedAudio)
				_audioSource.Play();
			
			// Both timed states count down _timeRemaining. When it runs out, a "wait" row first
			// plays its own dialogue, then the index advances and the next row is read.
			if (State == DialogueState.pause || State == DialogueState.waitfornextline) {
				_timeRemaining -= Time.deltaTime;
				if (_timeRemaining <= 0) {
					if (State == DialogueState.pause) {
						PlayDialogue();
					}
					
					_sheetLineNum++;
					State = DialogueState.ready;
					ReadLine();
				}

				DonderSpeaker_2.NotIdle();
			}
		}

		public void Suspend() {
			_suspended = true;
			_audioSource.Pause();
		}
		
		public void Pause() {
			_paused = true;
			_audioSource.Pause();
		}

		public void Resume() {
			_paused = false;
			_audioSource.UnPause();
		}

		public bool Input(string actor) {
			Debug.Log("Input from actor " + actor);
			// Input is accepted only while waiting for input and only from the expected actor. The
			// return value says whether it was accepted.
			if (State == DialogueState.input && actor == _expectingInputFrom) {
				Debug.Log("expected input from this one");
				if (InventoryAnimation.Instance)
					InventoryAnimation.Instance.SlideOut();
				State = DialogueState.waitfornextline;
				DonderSpeaker_2.Stop();
				PlayDialogue();
				
				// _frameOnInput holds the sheet's 1-based frame, with 0 meaning no frame.
				if (_frameOnInput != 0)
					FrameManager.SetFrame(_frameOnInput - 1);

				DonderSpeaker_2.NotIdle();
				return true;
			}

			return false;
		}

		private void ReadLine() {

			_playingAudio = false;
			_startedAudio = false;

			if (_suspended)
				return;
			
			// Reading stops once the index passes the last row, or when the scene has no rows.
			if (_currentSceneData.Count == _sheetLineNum || _currentSceneData.Count == 0) {
				//didnt find any lines in this scene, or is last
				Debug.Log("no lines or last, scene: " + _currentScene);
				return;
			}

			Dialogen_2Data line = _currentSceneData[_sheetLineNum];
			bool isLastLine = _currentSceneData.Count == _sheetLineNum + 1;

			DonderSpeaker_2.NotIdle();
			_audioSource.Pause();
			_frameOnInput = 0;

			//if there is a Frame and its not on input
			if (line.Frame != string.Empty && line.Trigger != "Input") {
				FrameManager.SetFrame(int.Parse(line.Frame) - 1 /*0 indexing*/);
			} else if (line.Frame != string.Empty) {
				_frameOnInput = int.Parse(line.Frame);
			}

			// A trigger other than these three leaves State as it was.
			switch (line.Trigger) {
				case "direct":
					State = DialogueState.waitfornextline;
					PlayDialogue();
					break;
				case "Input":
					State = DialogueState.input;
					_expectingInputFrom = line.Actor;
					Actor.AwaitInput(line.Actor);
					break;
				case "wait":
					State = DialogueState.pause;
					_timeRemaining = TimestampToFloat(line.Timestamp);
					break;
			}

			// On the last row, the inventory slides in when the clip's remainder ends. For
			// example, a 10 second clip with timestamp "0:04.0" slides it in after 6 seconds.
			if (isLastLine) {
				AudioClip clip = _audioDB.GetAudioClip(line.Filename);
				if (clip && SceneInfo.Instance.SlideInInventory) {
					InventoryAnimation.Instance.Invoke("SlideIn",
						line.Timestamp != string.Empty ? clip.length - TimestampToFloat(line.Timestamp) : clip.length);
				}
			}
		}


		private void PlayDialogue() {

			if (_suspended)
				return;
			
			Dialogen_2Data line = _currentSceneData[_sheetLineNum];
			bool isLastLine = _currentSceneData.Count == _sheetLineNum + 1;
			bool nextLineIsSameFile = isLastLine ? false : _currentSceneData[_sheetLineNum + 1].Filename == line.Filename;
			Dialogen_2Data nextLine = isLastLine ? null : _currentSceneData[_sheetLineNum + 1];
			// A following "wait" row is skipped, so the slice ends at the row after it.
			if (nextLine != null && nextLine.Trigger == "wait") {
				isLastLine = _currentSceneData.Count == _sheetLineNum + 2;
				nextLineIsSameFile = isLastLine ? false : _currentSceneData[_sheetLineNum + 2].Filename == line.Filename;
				nextLine = isLastLine ? null : _currentSceneData[_sheetLineNum + 2];
			}
			float length = 0;


			if (line.Filename != string.Empty) {
				AudioClip clip = _audioDB.GetAudioClip(line.Filename);
				if (clip == null) {
					Debug.LogError("Dialogue clip not found: Dialogue/" + line.Filename);
				}

				// For example, this row at "0:03.0" and the next row in the same file at "0:07.5"
				// give 4.5 seconds. Otherwise the slice runs to the clip's end, or the whole clip,
				// and a zero length becomes 1 second.
				if (line.Timestamp != string.Empty && !isLastLine && nextLine.Timestamp != string.Empty && nextLineIsSameFile) {
					length = TimestampToFloat(nextLine.Timestamp) - TimestampToFloat(line.Timestamp);
				} else if (clip != null && line.Timestamp != string.Empty) {
					length = clip.length - TimestampToFloat(line.Timestamp);
				} else if (clip != null) {
					length = clip.length;
				}

				if (length == 0)
					length = 1;
				_audioSource.clip = clip;
				_audioSource.time = line.Timestamp != string.Empty ? TimestampToFloat(line.Timestamp) : 0;
				_audioSource.UnPause();
				_audioSource.Play();
				_playingAudio = true;
				
				if (!isLastLine && nextLineIsSameFile) {
					// Ends playback at the next row's offset, so its part of the shared file does
					// not play now.
					_audioSource.SetScheduledEndTime(length + AudioSettings.dspTime);
				}
			}

			if (line.Text != string.Empty) {
				string s = line.Text;
				// Turns the literal text \r\n from the sheet into a real line break.
				s = s.Replace("\\r\\n", Environment.NewLine);
				Actor.Speak(line.Actor, s, length);
			}

			// Update waits this long before advancing from a "direct" or answered Input row.
			_timeRemaining = length;
			
			SoundManager.SuppressAmbient(length, 0.5f);
		}


		/// <summary>
		/// Parses "minutes:seconds.fraction"; "1:05.25" gives 60 + 5 + 25/100 = 65.25. Any other
		/// shape logs an error and returns 0.
		/// </summary>
		private float TimestampToFloat(string timestr) {
			float val = 0;

			string[] sep = timestr.Split(':');
			if (sep.Length != 2) {
				Debug.LogError("TimestampToFloat: Wrong formatting on line " + _sheetLineNum + ". " + timestr);
				return 0;
			}

			string[] sep2 = sep[1].Split('.');

			if (sep2.Length != 2) {
				Debug.LogError("TimestampToFloat: Wrong formatting on line " + _sheetLineNum + ". " + timestr);
				return 0;
			}

			val += float.Parse(sep[0]) * 60;
			val += float.Parse(sep2[0]);
			val += float.Parse(sep2[1]) / Mathf.Pow(10, sep2[1].Length);

			return val;
		}
	}
}
