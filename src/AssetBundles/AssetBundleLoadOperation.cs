using UnityEngine;
using System;
using System.Collections;

namespace AssetBundles
{
	// All asynchronous operations returns this. Use this to handle asynchronous loading.
	// If deriving from this class, please add IEnumerator ProcessWebRequest() and override Update().
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		/// <summary>
		/// Returns true while the operation still needs more frames; false means stop calling.
		/// </summary>
		public abstract bool Update ();
		
		public abstract bool IsDone ();

		// Implement IEnumerator
		public object Current {
			get {
				return null;
			}                
		}
		/// <summary>
		/// Returns true until IsDone, so yielding the operation in a coroutine waits for it to
		/// finish. Current is always null.
		/// </summary>
		public bool MoveNext () {
			return !IsDone ();
		}
		
		/// <summary>
		/// Does nothing; an operation cannot be restarted.
		/// </summary>
		public void Reset () {                 
		}
		// End of implement IEnumerator

		public string Error {
			get; protected set;
		}
	}

	// Request all AssetBundles currently used by the game, so that all asset can be loaded.
	// In the Editor, if you turn on the Simulation mode, you should call Initialize() 
	public class AssetBundleDownloadOperation : AssetBundleLoadOperation
	{
		protected string m_AssetBundleName;
		protected LoadedAssetBundle m_Bundle;

		public AssetBundleDownloadOperation(string assetbundleName)
		{
			m_AssetBundleName = assetbundleName;
		}

		public override bool Update () {
			// Once a bundle is held, no further lookups are made.
			if (m_Bundle != null)
				return false;

			string error;
			m_Bundle = AssetBundleManager.GetLoadedAssetBundle (m_AssetBundleName, out error);
			// Error is overwritten with the latest lookup's result on every call.
			Error = error; 

			// Keep updating only while neither a bundle nor an error has come back.
			return (m_Bundle == null) && (Error == null);
		}

		public override bool IsDone () {
			// Return if meeting downloading error.
			// m_DownloadingErrors might happen before the request is done.
			if (Error != null)
			{
				// An error counts as done, so a waiting coroutine resumes; callers must check
				// Error before using the bundle.
				Debug.LogError(Error);
				return true;
			}
			return m_Bundle != null;
		}
	}

	// Load Asset from the given AssetBundle.
	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{

		public abstract T GetAsset<T> () where T : UnityEngine.Object;
	}

	/// <summary>
	/// Wraps an object already in hand: IsDone is true at once and Update asks for no more frames.
	/// </summary>
	public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
	{
		UnityEngine.Object m_SimulatedObject;

		public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject)
		{
			m_SimulatedObject = simulatedObject;
		}

		public override T GetAsset<T> ()
		{
			// as returns null when the object is not a T, rather than throwing.
			return m_SimulatedObject as T;
		}

        public override bool Update()
		{
			return false;
		}

		public override bool IsDone()
		{
			return true;
        }
    }
}
