/*
 * Moves a point along one track of a TrackData array, frame by frame, and exposes the resulting
 * position and facing rotation for a caller to copy onto an object. Play checks the track, places
 * the point at the start, or at the end for reverse modes, and registers Update with GameUpdater.
 * Update waits out the delay, then advances the current segment either by elapsed time against a
 * set duration or by distance at a speed, and passes leftover time to the next segment by calling
 * itself. NextSegment keeps mP0 at the current segment's start, rebuilds the arc or Bezier data,
 * fires the segment's events and applies the loop type at the track's end. Segment 0 only supplies
 * the start point, so movement covers segments 1 onward.
 */
using UnityEngine;
using System.Collections.Generic;

using Zalvinix.Common.Maths;
using Zalvinix.Utils;

namespace Zalvinix.Common.TrackDrawer
{
	public class TrackRunner
	{
		/// <summary>
		/// Back variants start at the track's end and play in reverse; PingPong variants reverse at
		/// each end, Loop variants jump back to the first moving segment, and Once and Back stop.
		/// </summary>
		public enum eLoopType
		{
			Once = 0,
			Back = 1,
			PingPong = 2,
			BackPingPong = 3,
			Loop = 4,
			BackLoop = 5,
		}

		public delegate void TrackRunnerDelegate(TrackRunner obj);
		/// <summary>
		/// Raised each time an end of the track is reached, including every lap of a looping or
		/// ping-pong run.
		/// </summary>
		public event TrackRunnerDelegate onFinish;

		// Track Event Handler
		public delegate void TrackRunnerEventDelegate(TrackRunner obj, string e);
		public event TrackRunnerEventDelegate onTrackEvent;
		
		private TrackData[] mTracks = null;
		
		private bool mFlipX = false;
		private bool mFlipY = false;
		private bool mIgnoreSpeedInTrack = false;
		private float mDelayedTime = 0;
		
		private float mSpeed = 20f;
		
		private int mTrackIndex = -1;
		private TrackData mTrack = null;
		
		private eLoopType mLoop = eLoopType.Once;
		private float mPlayDirection = 1f;

		/// <summary>
		/// Update skips all movement while this is negative.
		/// </summary>
		private int mCurrentSegmentIndex = -1;
		private SegmentData mCurrentSegment;
		
		private Vector3 mPrevPosition = Vector3.zero;
		/// <summary>
		/// Start point of the current segment in track space, before mirroring; each segment's p3
		/// is an offset from it.
		/// </summary>
		private Vector3 mP0 = Vector3.zero;
		
		// Transfer Segment to Bezier
		private Bezier mBezier = new Bezier(Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero);
		/// <summary>
		/// Step size in progress units that DoMove searches for; it is kept between frames as the
		/// first guess and reset to 0.01 for each new segment.
		/// </summary>
		private float mSegmentDelta = 0.01f;
		private float mSegmentProgress = 0f;
		private float mSegmentSpeed = 0;
		private float mSegmentTimer = 0;
		/// <summary>
		/// Holds 1/duration, a progress rate per second, and 0 selects speed control; a 2 s segment
		/// stores 0.5.
		/// </summary>
		private float mSegmentDuration = 0;
		
		private Vector3 mSegmentArcCenter = Vector3.zero;
		private Vector3 mSegmentArcNormal = Vector3.zero;
		private Vector3 mSegmentArcRadius = Vector3.zero;
		private float mSegmentArcAngle = 0f;
		/// <summary>
		/// Degrees of arc per unit of distance; NaN when the segment has no arc data, which makes
		/// arcs move as straight lines.
		/// </summary>
		private float mSegmentD2A = 0f;
		
		private GameUpdater.UpdateDelegate mOnUpdate;
		
		public TrackRunner()
		{
			mOnUpdate = new GameUpdater.UpdateDelegate(Update);
		}
		
		public TrackData[] tracks 
		{ 
			get { return mTracks; }
			set 
			{
				if( isPlaying )
				{
					throw new System.InvalidOperationException("CANNOT set 'tracks' when TrackRunner is playing !");
				}
				else
				{
					mTracks = value;
				}
			}
		}
		public int trackIndex { get { return mTrackIndex; } }
		
		public bool flipX { get { return mFlipX; } set { mFlipX = value; } }
		public bool flipY { get { return mFlipY; } set { mFlipY = value; } }
		public bool ignoreSpeedInTrack { get { return mIgnoreSpeedInTrack; } set { mIgnoreSpeedInTrack = value; } }
		
		public float speed { get { return mSpeed; } set { mSpeed = value; } }
		
		public Vector3 position { get; private set; }	// The position of the object
		
		public Quaternion rotation { get; private set; }	// The rotation of the object
		
		public bool isPlaying { get; private set; }
		
		
		public bool Play(int trackIndex, eLoopType loop)
		{
			return PlayInternal(trackIndex, 0, loop, false);
		}
		
		public bool Play(int trackIndex, float delay, eLoopType loop)
		{
			return PlayInternal(trackIndex, delay, loop, false);
		}
		
		public bool PlayUnScaled(int trackIndex, eLoopType loop)
		{
			return PlayInternal(trackIndex, 0, loop, true);
		}
		
		public bool PlayUnScaled(int trackIndex, float delay, eLoopType loop)
		{
			return PlayInternal(trackIndex, delay, loop, true);
		}
		
		public void Stop()
		{
			if( isPlaying )
			{
				GameUpdater.Remove(mOnUpdate);
				isPlaying = false;
			}
		}
		
		/// <summary>
		/// Delay, index and loop type are stored before the checks, so a false return still leaves
		/// them changed; mTracks must be set first, as its Length is read directly.
		/// </summary>
		private bool PlayInternal(int trackIndex, float delay, eLoopType loop, bool unscaledTimer)
		{
			this.mDelayedTime = delay;
			this.mTrackIndex = trackIndex;
			this.mLoop = loop;
			this.mPlayDirection = 1;
			
			switch(loop)
			{
				case eLoopType.Back:
				case eLoopType.BackPingPong:
				case eLoopType.BackLoop:
					this.mPlayDirection = -1;
					break;
			}
			
			if( mTrackIndex < 0 || mTrackIndex >= mTracks.Length )
			{
				return false;
			}
			
			mTrack = mTracks[mTrackIndex];
			if( mTrack == null || mTrack.segments == null )
			{
				return false;
			}
			
			int count = mTrack.segments.Length;
			if( count <= 1 )
			{
				return false;
			}
			
			// Going forward mP0 stays zero until the first NextSegment adds segment 0's p3, making
			// that point the start.
			mP0 = Vector3.zero;
			if( mPlayDirection > 0 )
			{
				mCurrentSegmentIndex = 0;
				mCurrentSegment = mTrack.segments[mCurrentSegmentIndex];
				ApplyPosition(mTrack.segments[0].p3);
			}
			else
			{
				// One past the end, so the first NextSegment steps down to the last segment; the
				// sum of all offsets is the track's end point.
				mCurrentSegmentIndex = mTrack.segments.Length;
				
				for(int i=0; i<count; ++i)
				{
					mP0 += mTrack.segments[i].p3;
				}
				ApplyPosition(mP0);
			}
			
			if( unscaledTimer )
			{
				GameUpdater.AddUnScaled(mOnUpdate, -100);
			}
			else
			{
				GameUpdater.Add(mOnUpdate, -100);
			}
			isPlaying = true;
			return true;
		}
		
		private void Update(float deltaTime)
		{
			// This also ends the self-call when no time is left over.
			if( deltaTime <= 0f ) { return; }
			
			if( mDelayedTime >= 0 )
			{
				mDelayedTime -= deltaTime;
				if( mDelayedTime <= 0 )
				{
					// Time past the delay is used this frame: a delay of 0.05 with 0.02 s frames
					// gives 0.03, 0.01, then -0.01, so 0.01 s of movement happens on the third
					// frame.
					deltaTime = -mDelayedTime;
					if( NextSegment() == false )
					{
						mCurrentSegmentIndex = -1;
					}
				}
				else
				{
					return;
				}
			}
			
			if( mCurrentSegmentIndex < 0 )
			{
				return;
			}
			
			// Time-Controlled
			if( mSegmentDuration > 0f )
			{
				this.mSegmentTimer += deltaTime;
				float duration = mSegmentDuration;
				this.mSegmentProgress = this.mSegmentTimer * mSegmentDuration;
				
				// remain is the overshoot in progress units; dividing by the rate gives seconds,
				// so a timer of 2.2 on a 2 s segment gives remain 0.1 and 0.1/0.5 = 0.2 s for the
				// next segment.
				float remain = this.mSegmentProgress - 1;				
				if( mPlayDirection < 0 )
				{
					this.mSegmentProgress = 1 - this.mSegmentProgress;
				}
				
				bool b_AutoMove = true;
				Vector3 newPos = mPrevPosition;
				
				switch(mCurrentSegment.segmentType)
				{
					case eSegmentType.Arc:
						if( !float.IsNaN(mSegmentD2A) )
						{
							Quaternion axis = Quaternion.AngleAxis(mSegmentArcAngle * Mathf.Clamp01(mSegmentProgress), mSegmentArcNormal);
							newPos = mSegmentArcCenter + axis * mSegmentArcRadius;
							b_AutoMove = false;
						}
						break;
					
					case eSegmentType.Bezier:
						newPos = mBezier.getPointAt(Mathf.Clamp01(mSegmentProgress));
						b_AutoMove = false;
						break;
				}
				
				if( b_AutoMove )
				{
					newPos = mP0 + mCurrentSegment.p3 * Mathf.Clamp01(this.mSegmentProgress);
				}
				ApplyPosition(newPos);
				
				if( remain >= 0 )
				{
					if( NextSegment() == true  )
					{						
						Update(remain / duration);
					}
				}
			}
			
			// Speed-Controlled
			else
			{
				float speed = mSegmentSpeed;
				// A segment without its own speed, or any segment when ignoreSpeedInTrack is set,
				// moves at the runner's speed.
				if( speed <= 0f )
				{
					speed = mSpeed;
				}
				
				Vector3 prevPos = mPrevPosition;
				float distance = speed * deltaTime;
				DoMove(distance);
				
				bool finished = false;
				if( mPlayDirection > 0 )
				{
					finished = (mSegmentProgress >= 1);
				}
				else
				{
					finished = (mSegmentProgress <= 0);
				}
				
				if( finished && NextSegment() == true )
				{
					// p is the junction just reached: the new mP0 going forward, or the new
					// segment's end going backward.
					Vector3 p = mP0;
					if( mPlayDirection < 0 )
					{
						p += mCurrentSegment.p3;
					}
					
					float dist = Vector3.Distance(prevPos, p);
					// With speed 20 and a 0.1 s frame the distance is 2; if the junction lay 1.5
					// from the frame's start, 0.5 remains and Update gets 0.025 s.
					float supError = distance - dist;
					if( supError > 0 )
					{
						Update(supError / speed);
					}
				}
			}
		}
		
		/// <summary>
		/// Turns an arc-length distance into a progress step, exactly for arcs and by searching on
		/// the step size for Bezier and straight segments.
		/// </summary>
		private void DoMove(float distance)
		{
			if( distance < 0.001f ) { return; }
			
			float cross0 = 0;
			float cross1 = 0;
			
			bool b_squeezeMove = true;
			
			switch(mCurrentSegment.segmentType)
			{
				case eSegmentType.Arc:
					if( !float.IsNaN(mSegmentD2A) )
					{
						// mSegmentD2A is 180/(πr): with radius 10 that is about 5.73, so a
						// distance of 2 turns about 11.5°, adding about 0.127 progress on a 90°
						// arc.
						float delta = distance * mSegmentD2A;
						mSegmentProgress += delta * mPlayDirection / mSegmentArcAngle;
						
						Quaternion axis = Quaternion.AngleAxis(mSegmentArcAngle * Mathf.Clamp01(mSegmentProgress), mSegmentArcNormal);
						ApplyPosition(mSegmentArcCenter + axis * mSegmentArcRadius);
						b_squeezeMove = false;
					}
					break;
				
				case eSegmentType.Bezier:
					// Searches for a step whose curve point lies at the given straight-line
					// distance from the last position: a step that is too long becomes the upper
					// bound, a step that is too short becomes the lower bound with twice it as the
					// upper bound, and the next try is their midpoint.
					while(true)
					{
						float progress = mSegmentProgress + mPlayDirection * mSegmentDelta;
						Vector3 p = mBezier.getPointAt(progress);
						float err = Vector3.Distance(mPrevPosition, p) - distance;
						if( err > 0.001f )
						{
							cross1 = mSegmentDelta;
						}
						else if( err < -0.001f )
						{
							cross0 = mSegmentDelta;
							cross1 = mSegmentDelta * 2;
						}
						else
						{
							mSegmentProgress += mPlayDirection * mSegmentDelta;
							ApplyPosition(mBezier.getPointAt(Mathf.Clamp01(mSegmentProgress)));
							break;
						}
						
						mSegmentDelta = (cross0 + cross1) * 0.5f;
					}
					b_squeezeMove = false;
					break;
			}
			
			// The same search on the offset length settles on distance/|p3|: with |p3| 10 and
			// distance 2 the step grows by half from 0.01 until it passes 0.2, then narrows onto
			// it.
			if( b_squeezeMove)
			{
				while(true)
				{
					Vector3 offset = mCurrentSegment.p3 * mSegmentDelta;
					float err = offset.magnitude - distance;
					if( err > 0.001f )
					{
						cross1 = mSegmentDelta;
					}
					else if( err < -0.001f )
					{
						cross0 = mSegmentDelta;
						cross1 = mSegmentDelta * 2;
					}
					else
					{						
						mSegmentProgress += mPlayDirection * mSegmentDelta;
						ApplyPosition(mP0 + mCurrentSegment.p3 * Mathf.Clamp01(mSegmentProgress));
						break;
					}
					
					mSegmentDelta = (cross0 + cross1) * 0.5f;
				}
			}
		}
				
		private bool NextSegment()
		{
			if( this.mTrack == null )
			{
				return false;
			}
			
			bool foundNextSegment = false;
			if( mTrack.segments != null )
			{
				if( mPlayDirection > 0 )
				{
					mCurrentSegmentIndex++;
					if( mCurrentSegmentIndex < mTrack.segments.Length )
					{
						foundNextSegment = true;
					}
				}
				else
				{
					mCurrentSegmentIndex--;
					// Index 0 is never played backward because it only holds the start point.
					if( mCurrentSegmentIndex > 0)
					{
						foundNextSegment = true;
					}
				}
			}
			
			if( foundNextSegment == false )
			{
				bool b_canRestart = true;
				int count = mTrack.segments.Length;
				// A track with only a start point returns here, before onFinish is raised or the
				// runner is stopped.
				if( count <= 1 ) { return false; }
				
				if( mLoop == eLoopType.Loop )
				{
					mCurrentSegmentIndex = 1;
				}
				else if( mLoop == eLoopType.BackLoop )
				{
					mCurrentSegmentIndex = count - 1;
				}
				else if( mLoop == eLoopType.PingPong || mLoop == eLoopType.BackPingPong )
				{
					// The runner turns around at the end it reached and replays the segment it has
					// just finished in the opposite direction.
					mCurrentSegmentIndex = (mPlayDirection > 0) ? (count - 1) : 1;
					mPlayDirection = -mPlayDirection;
				}
				else
				{
					GameUpdater.Remove(mOnUpdate);
					isPlaying = false;
					b_canRestart = false;
				}
				
				if( onFinish != null )
				{
					onFinish(this);
				}
				
				if( b_canRestart == false ) { return false; }

				// On restart mP0 is set to the start of the chosen segment: segment 0's point
				// going forward, or the sum of all offsets but the last going backward, with the
				// object placed at the track's end.
				if( mPlayDirection > 0 )
				{
					mP0 = mTrack.segments[0].p3;
					ApplyPosition(mP0);
				}
				else
				{
					mP0 = Vector3.zero;
					
					for(int i=0;i<count-1;++i)
					{
						mP0 += mTrack.segments[i].p3;
					}
					ApplyPosition(mP0 + mTrack.segments[count-1].p3);
				}
				
				mCurrentSegment = mTrack.segments[mCurrentSegmentIndex];
			}
			else
			{
				// Going forward, the finished segment's offset is added before switching; going
				// backward, the new segment's offset is subtracted after it, so mP0 stays at the
				// current segment's start.
				if( mPlayDirection > 0 )
				{
					mP0 += mCurrentSegment.p3;
				}
				
				mCurrentSegment = mTrack.segments[mCurrentSegmentIndex];
				
				if( mPlayDirection < 0 )
				{
					mP0 -= mCurrentSegment.p3;
				}
			}
				
			mSegmentDelta = 0.01f;
			mSegmentProgress = (mPlayDirection > 0) ? 0.0f : 1.0f;
			
			mSegmentD2A = float.NaN;
			
			switch(mCurrentSegment.segmentType)
			{
				case eSegmentType.Arc:
					Vector3 center;
					Vector3 outDir;
					if( mTrack.GetArcData(mCurrentSegmentIndex, out center, out mSegmentArcNormal, out mSegmentArcAngle, out outDir) )
					{
						// The center comes relative to the segment start, the radius vector points
						// from the center back to the start, and an arc of θ degrees has length
						// πrθ/180.
						mSegmentArcCenter = mP0 + center;
						mSegmentArcRadius = -center;
						mSegmentD2A = 180f / (Mathf.PI * center.magnitude);
					}
					break;
				
				case eSegmentType.Bezier:					
					// The end points are made absolute from mP0, while p1 and p2 are used as
					// stored.
					mBezier.p0 = mP0;
					mBezier.p1 = mCurrentSegment.p1;
					mBezier.p2 = mCurrentSegment.p2;
					mBezier.p3 = mP0 + mCurrentSegment.p3;
					break;
			}
				
			// These are cleared for each segment, so a segment with no valid speed or duration
			// falls back to the runner's speed.
			this.mSegmentTimer = 0;
			this.mSegmentSpeed = 0;
			this.mSegmentDuration = 0;
			if( mIgnoreSpeedInTrack == false )
			{
				switch(mCurrentSegment.speedControl)
				{
					case eSpeedControl.ConstantSpeed:
						if( mCurrentSegment.speed > 0 )
						{
							mSegmentSpeed = mCurrentSegment.speed;
						}
						break;
						
					case eSpeedControl.SpecifiedDuration:
						if( mCurrentSegment.duration > 0f )
						{
							mSegmentDuration = 1f / mCurrentSegment.duration;
						}
						break;
				}
			}
			
			if( onTrackEvent != null && mCurrentSegment.events != null)
			{
				var callback = onTrackEvent;
				for(int i=0, imax=mCurrentSegment.events.Length; i<imax; ++i)
				{
					callback(this, mCurrentSegment.events[i]);
				}
			}
			
			return true;
		}
		
		private void ApplyPosition(Vector3 pos)
		{
			Vector3 prevPos = mPrevPosition;
			// The unmirrored value is kept so path math stays in track space; both points are
			// mirrored so the facing follows the mirrored path.
			mPrevPosition = pos;
			
			if( mFlipX )
			{
				pos.x = - pos.x;
				prevPos.x = - prevPos.x;
			}
			
			if( mFlipY )
			{
				pos.y = - pos.y;
				prevPos.y = - prevPos.y;
			}
			
			position = pos;
			
			Vector3 direction = pos - prevPos;
			// Without movement the last rotation is kept; a move toward +X turns local up by -90°
			// about Z.
			if( direction.sqrMagnitude > 0 )
			{
				rotation = Quaternion.FromToRotation(Vector3.up, direction);
			}
		}
	}

}
