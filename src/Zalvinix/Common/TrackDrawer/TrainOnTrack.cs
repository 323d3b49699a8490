/*
 * Drives a TrackRunner from inspector settings and copies its output onto this object's transform
 * on each GameUpdater tick. Play, or auto-play on Start, always runs track 0 of m_Tracks. OnUpdate
 * then writes the runner's position plus m_Offset to localPosition and, when m_ForwardTowarding is
 * set, writes the runner's rotation to localRotation.
 */
using UnityEngine;

using Zalvinix.Utils;

namespace Zalvinix.Common.TrackDrawer
{
	public class TrainOnTrack : MonoBehaviour
	{
		public delegate void TrackDelegate(TrainOnTrack obj);
		public delegate void TrackEventDelegate(TrainOnTrack obj, string e);

		[SerializeField]
		private TracksData m_Tracks = null;
		
		[SerializeField]
		private bool m_FlipX = false;
		
		[SerializeField]
		private bool m_FlipY = false;
		
		[SerializeField]
		private bool m_AutoPlay = false;
		
		[SerializeField]
		private TrackRunner.eLoopType m_LoopType = TrackRunner.eLoopType.Once;
		
		[SerializeField]
		private bool m_IgnoreSpeedInTrack = false;
		
		[SerializeField]
		private Vector3 m_Offset = Vector3.zero;
		
		[SerializeField]
		private bool m_ForwardTowarding = true;
		
		[SerializeField]
		private float m_Speed = 20f;
		
		
		[SerializeField]
		private float m_DelayedTime = 0;
		
		private TrackRunner mRunner = null;
		
		
		private GameUpdater.UpdateDelegate mOnUpdate;
		
		private Transform mCachedTransform = null;
		public Transform cachedTransform { get { if( mCachedTransform == null ) { mCachedTransform = transform; } return mCachedTransform; } }
		
		public void Play()
		{
			PlayInternal(0);
		}
		
		public void Play(float delay)
		{
			PlayInternal(delay);
		}
		
		void Start()
		{
			mOnUpdate = new GameUpdater.UpdateDelegate(OnUpdate);
			GameUpdater.Add(mOnUpdate);
			
			if( m_AutoPlay )
			{
				PlayInternal(m_DelayedTime);
			}
		}
		
		void OnDestroy()
		{
			// The runner must be stopped as well, because it holds its own GameUpdater
			// registration.
			GameUpdater.Remove(mOnUpdate);
			
			if( mRunner != null )
			{
				mRunner.Stop();
			}
		}
		
		/// <summary>
		/// One runner is reused; its tracks setter throws while it plays, so calling Play again
		/// before the runner stops raises InvalidOperationException.
		/// </summary>
		private void PlayInternal(float delay)
		{
			if( mRunner == null )
			{
				mRunner = new TrackRunner();
			}
			mRunner.tracks = m_Tracks.tracks;			
			mRunner.flipX = m_FlipX;
			mRunner.flipY = m_FlipY;
			mRunner.ignoreSpeedInTrack = m_IgnoreSpeedInTrack;
			
			mRunner.speed = m_Speed;
			mRunner.Play(0, delay, m_LoopType);
		}
		
		void OnUpdate(float delta)
		{
			if( mRunner == null ) { return; }
			
			cachedTransform.localPosition = mRunner.position + m_Offset;
			
			if( m_ForwardTowarding )
			{
				cachedTransform.localRotation = mRunner.rotation;
			}
		}
	}

}
