/*
 * Plays visual effects by id, wrapping each instance from a caller-supplied loader in a reusable
 * holder transform that is placed at a position, parented to a node, or made to follow a node.
 * PlayEffect puts a holder in the loading table and requests the instance. The load callback moves
 * it to the playing table and starts it at once or after a timer. Any stop (manual, timed, failed
 * load or the instance being destroyed) fires the finish callback, passes the instance to the
 * unloader, and caches or destroys the holder. Init must run before any PlayEffect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zalvinix.Utils;
namespace Zalvinix.Common.Effects
{
    public class EffectManager
    {
        /// <summary>
        /// 单列
        /// </summary>
        public static EffectManager instance
        {
            // Creates the single instance on first access; its constructor also builds the hidden
            // cache root GameObject.
            get
            {
                if (s_instance == null)
                {
                    s_instance = new EffectManager();
                }
                return s_instance;
            }
        }
        /// <summary>
        /// 特效播放挂接类型
        /// </summary>
        public enum eAttachType
        {
            /// <summary>
            /// Position places the holder once at node position plus offset; Follow does the same
            /// and repeats it every update; Child parents the holder to the node and uses the
            /// offset as its local position.
            /// </summary>
            Position,
            Follow,
            Child,
        }

        /// <summary>
        /// 特效播放完回调
        /// </summary>
        public delegate void EffectFinishDelegate(int id, bool manuallyStop);

        public delegate void EffectLoadedDelegate(string effect, GameObject go);
        public delegate void EffectReleaseDelegate(GameObject go);
        /// <summary>
        /// The loader is asked for an inactive instance and must call back with it, or with null on
        /// failure. It may call back at once, because the id is already in the loading table.
        /// </summary>
        public delegate void LoadEffectInstanceDelegate(string effect, bool active, EffectLoadedDelegate callback);

        const string TAG = "EffectManager";
        static EffectManager s_instance = null;

        LoadEffectInstanceDelegate mEffectLoader;
        EffectReleaseDelegate mEffectUnloader;
        /// <summary>
        /// Ids start at 1 and only increase, so 0 never names an effect.
        /// </summary>
        int mIdGen = 0;

        /// <summary>
        /// Ids whose instance has been requested but not delivered; the playing table holds ids
        /// that already have their instance, started or still delayed.
        /// </summary>
        Dictionary<int, FxPlayingData> mLoadingEffects = new Dictionary<int, FxPlayingData>();
        Dictionary<int, FxPlayingData> mPlayingEffects = new Dictionary<int, FxPlayingData>();
        /// <summary>
        /// Idle holders left by caching stops, reused by later plays.
        /// </summary>
        Queue<FxPlayingData> mCachedEffects = new Queue<FxPlayingData>();
        Transform mCachedTransformRoot = null;

        /// <summary>
        /// Delegate to OnEffectDestroyed, created once and given to every EffectParameters.
        /// </summary>
        Action<EffectParameters> mOnEffectDestroyed;

        EffectManager()
        {
            CreateCachedRoot();
        }

        /// <summary>
        /// Sets the delegates that create and release instances; both are called without null
        /// checks.
        /// </summary>
        public void Init(LoadEffectInstanceDelegate loader, EffectReleaseDelegate unloader)
        {
            mEffectLoader = loader;
            mEffectUnloader = unloader;
        }

        /// <summary>
        /// Every overload returns the new id at once, before loading. Overloads that take a
        /// rotation apply it in world space instead of the node's. Position overloads pass no node,
        /// so the given position becomes the world position.
        /// </summary>
        public int PlayEffect(string effect, Transform node, eAttachType attach)
        {
            return PlayEffectInternal(0.0f, effect, node, attach, Vector3.zero, false, Quaternion.identity, null);
        }

        public int PlayEffect(string effect, Transform node, eAttachType attach, EffectFinishDelegate callback)
        {
            return PlayEffectInternal(0.0f, effect, node, attach, Vector3.zero, false, Quaternion.identity, callback);
        }

        public int PlayEffect(float delay, string effect, Transform node, eAttachType attach)
        {
            return PlayEffectInternal(delay, effect, node, attach, Vector3.zero, false, Quaternion.identity, null);
        }

        public int PlayEffect(float delay, string effect, Transform node, eAttachType attach, EffectFinishDelegate callback)
        {
            return PlayEffectInternal(delay, effect, node, attach, Vector3.zero, false, Quaternion.identity, callback);
        }

        public int PlayEffect(string effect, Transform node, eAttachType attach, Quaternion rot)
        {
            return PlayEffectInternal(0.0f, effect, node, attach, Vector3.zero, true, rot, null);
        }

        public int PlayEffect(string effect, Transform node, eAttachType attach, Quaternion rot, EffectFinishDelegate callback)
        {
            return PlayEffectInternal(0.0f, effect, node, attach, Vector3.zero, true, rot, callback);
        }

        public int PlayEffect(float delay, string effect, Transform node, eAttachType attach, Quaternion rot)
        {
            return PlayEffectInternal(delay, effect, node, attach, Vector3.zero, true, rot, null);
        }

        public int PlayEffect(float delay, string effect, Transform node, eAttachType attach, Quaternion rot, EffectFinishDelegate callback)
        {
            return PlayEffectInternal(delay, effect, node, attach, Vector3.zero, true, rot, callback);
        }

        public int PlayEffect(string effect, Vector3 pos)
        {
            return PlayEffectInternal(0.0f, effect, null, eAttachType.Position, pos, false, Quaternion.identity, null);
        }

        public int PlayEffect(string effect, Vector3 pos, EffectFinishDelegate callback)
        {
            return PlayEffectInternal(0.0f, effect, null, eAttachType.Position, pos, false, Quaternion.identity, callback);
        }

        public int PlayEffect(float delay, string effect, Vector3 pos)
        {
            return PlayEffectInternal(delay, effect, null, eAttachType.Position, pos, false, Quaternion.identity, null);
        }

        public int PlayEffect(float delay, string effect, Vector3 pos, EffectFinishDelegate callback)
        {
            return PlayEffectInternal(delay, effect, null, eAttachType.Position, pos, false, Quaternion.identity, callback);
        }

        /// <summary>
        /// If the instance is missing or not yet active, this only stores the clip, and the clip
        /// plays when the effect starts. Otherwise it plays now on the first Animation in the
        /// instance's children, which is then cached.
        /// </summary>
        public bool PlayEffectAnimation(int id, string anim)
        {
            if (string.IsNullOrEmpty(anim))
            {
                Debug.LogError("PlayEffectAnimation() anim is null");
                return false;
            }

            FxPlayingData data;
            if (!mPlayingEffects.TryGetValue(id, out data) && !mLoadingEffects.TryGetValue(id, out data))
            {
                Debug.LogError("PlayEffectAnimation() No exist id:" + id);
                return false;
            }

            if (data.Fx == null || !data.Fx.activeInHierarchy)
            {
                data.Anim = anim;
                return true;
            }

            if (data.Animation == null)
            {
                data.Animation = data.Fx.GetComponentInChildren<Animation>();
            }

            if (data.Animation == null)
            {
                Debug.LogError("PlayEffectAnimation() No Animation component");
                return false;
            }

            data.Animation.Play(anim);

            return true;
        }

        /// <summary>
        /// The stop counts as manual, so the finish callback gets manuallyStop true, and the holder
        /// is cached. Unknown or already stopped ids are ignored.
        /// </summary>
        public void StopEffect(int id)
        {
            StopEffectInternal(id, true, true);
        }

        /// <summary>
        /// StartTime is absolute. With Time.time 10 and delay 2, an instance arriving at 11 starts
        /// by a 1 second timer, and one arriving at 13 starts immediately.
        /// </summary>
        int PlayEffectInternal(float delay, string effect, Transform node, eAttachType attach, Vector3 offset, bool useRot, Quaternion rotation, EffectFinishDelegate callback)
        {
            int id = ++mIdGen;
            LocalLog("PlayerEffectInternal() 播放特效 id:{0}", id);
            var playingData = GetPlayingData();
            playingData.Callback = callback;
            playingData.StartTime = UnityEngine.Time.time + delay;
            playingData.Trans.name = effect;
            playingData.offset = offset;
            playingData.useRot = useRot;
            playingData.rot = rotation;
            playingData.attach = attach;
            playingData.node = node;
            FlushFxTransform(playingData);

            // Registration must come before the request, since the loader may call back
            // synchronously and look the id up here.
            mLoadingEffects.Add(id, playingData);

            CreateEffectInstance(id, effect);

            return id;
        }

        /// <summary>
        /// Sets the holder's parent, position and rotation from the attach mode. Position and
        /// Follow with a live node use node position plus offset in world axes and the node's
        /// rotation. Child uses the offset as local position with identity local rotation. Without
        /// a usable node, the offset is a world position.
        /// </summary>
        void FlushFxTransform(FxPlayingData data)
        {
            Transform parent = null;
            Vector3 pos = data.offset;
            Quaternion rot = Quaternion.identity;

            switch (data.attach)
            {
                case eAttachType.Position:
                    if (data.node != null && !data.node.Equals(null))
                    {
                        pos += data.node.position;
                        rot = data.node.rotation;
                    }
                    break;
                case eAttachType.Child:
                    {
                        parent = data.node;
                        if (parent == null || parent.Equals(null))
                        {
                            Debug.LogError("EffectManager Effect with eAttackType.Child but parent is null !");
                            parent = null;
                        }
                    }
                    break;
                case eAttachType.Follow:
                    if (data.node != null && !data.node.Equals(null))
                    {
                        pos += data.node.position;
                        rot = data.node.rotation;
                    }
                    break;
            }

            data.Trans.parent = parent;
            data.Trans.localPosition = pos;
            if (data.useRot)
            {
                data.Trans.rotation = data.rot;
            }
            else
            {
                data.Trans.localRotation = rot;
            }
            data.Trans.localScale = Vector3.one;
        }

        /// <summary>
        /// Reuses the first cached holder whose Transform still exists and drops destroyed ones.
        /// Otherwise it makes a new holder that survives scene loads; holders last until a
        /// non-caching stop, ForceClear or ReleaseUnused destroys them.
        /// </summary>
        FxPlayingData GetPlayingData()
        {
            while (0 < mCachedEffects.Count)
            {
                var data = mCachedEffects.Dequeue();
                if (data.Trans != null) { return data; }
                Debug.LogError("GetPlayingData() trans is not null");
            }

            FxPlayingData newData = new FxPlayingData();
            GameObject go = new GameObject();
            UnityEngine.Object.DontDestroyOnLoad(go);
            newData.Trans = go.transform;

            return newData;
        }


        /// <summary>
        /// A null instance stops the id and caches its holder. If the id is still loading, the
        /// instance moves to the playing table, is reset under the holder, and starts now or by a
        /// timer for the remaining delay.
        /// </summary>
        void CreateEffectInstance(int id, string effect)
        {
            mEffectLoader(effect, false, (string eff, GameObject obj) =>
             {
                 if (obj == null)
                 {
                     Debug.LogError("CreateEffectInstance() Fail to load effect : " + effect);
                     StopEffectInternal(id, true, false);
                     return;
                 }
                 FxPlayingData data;
                 if (mLoadingEffects.TryGetValue(id, out data) && data.Trans != null)
                 {
                     mLoadingEffects.Remove(id);
                     mPlayingEffects.Add(id, data);

                     data.Fx = obj;
                     var fxTrans = data.Fx.transform;
                     fxTrans.parent = data.Trans;
                     fxTrans.localPosition = Vector3.zero;
                     fxTrans.localRotation = Quaternion.identity;
                     fxTrans.localScale = Vector3.one;

                     float delay = data.StartTime - UnityEngine.Time.time;
                     if (delay <= 0.0f)
                     {
                         data.Fx.SetActive(true);
                         PlayEffectInternal(id, data);
                         LocalLog("CreateEffecInstance() 立即播放 id:{0} timerId:{1}, name:{2}", id, data.TimerId, effect);
                     }
                     else
                     {
                         // If the holder is destroyed before the timer fires, the id is stopped
                         // without caching instead of played.
                         data.TimerId = TimerBase<Timer>.Register(delay, ()=> { if (data.Trans != null) { PlayEffectInternal(id, data); } else { StopEffectInternal(id, false, false); } });
                         LocalLog("CreateEffecInstance() 申请播放定时器 id:{0} timerId:{1}, name:{2}", id, data.TimerId, effect);
                     }
                 }
                 else
                 {
                     // Reached when the id was stopped during loading or its holder is gone; the
                     // instance goes straight back to the unloader.
                     StopEffectInternal(id, false, false);
                     mEffectUnloader(obj);
                 }
            });
        }

        /// <summary>
        /// Re-places the holder, since the node may have moved during loading, then activates the
        /// instance and tags it with an EffectParameters carrying the id and the destroy listener.
        /// </summary>
        void PlayEffectInternal(int id, FxPlayingData data)
        {
            FlushFxTransform(data);
            data.Fx.SetActive(true);

            var ep = data.Fx.GetComponent<EffectParameters>();
            if (ep == null) { ep = data.Fx.AddComponent<EffectParameters>(); }
            ep.id = id;
            if (mOnEffectDestroyed == null) { mOnEffectDestroyed = OnEffectDestroyed; }
            ep.SetDestroyListener(mOnEffectDestroyed);
            // Follow effects rely on UpdateFollow running each update.
            if (data.attach == eAttachType.Follow) { GameUpdater.Add(UpdateFollow); }

            data.TimerId = 0;
            // A zero duration means 4 seconds, and a negative one means no auto-stop. For example,
            // 2.5 gives 2.5 seconds, and -1 plays until stopped or destroyed.
            float defaultDuration = Math.Abs(ep.duration) < Mathf.Epsilon ? 4.0f : ep.duration;
            if (0.0f < defaultDuration)
            {
                data.TimerId = TimerBase<Timer>.Register(defaultDuration, ()=> { StopEffectInternal(id, true, false); });
            }

            if (!string.IsNullOrEmpty(data.Anim))
            {
                data.Animation = data.Fx.GetComponentInChildren<Animation>();
                if (data.Animation != null)
                {
                    data.Animation.Play(data.Anim);
                }
                else
                {
                    Debug.LogError("PlayEffectInternal() has anim no Animation Component");
                }
            }
        }

        /// <summary>
        /// Removes the id from whichever table holds it, ignoring unknown ids. It cancels the timer
        /// and runs the finish callback, logging exceptions so cleanup continues. With cache set,
        /// the holder is parked under the inactive root; otherwise it is destroyed.
        /// </summary>
        void StopEffectInternal(int id, bool cache, bool manuallyStop)
        {
            FxPlayingData player;
            if (mPlayingEffects.TryGetValue(id, out player))
            {
                mPlayingEffects.Remove(id);
            }
            else if (mLoadingEffects.TryGetValue(id, out player))
            {
                mLoadingEffects.Remove(id);
            }
            else
            {
                return;
            }

            TimerBase<Timer>.Unregister(player.TimerId);
            var cb = player.Callback;
            if (cb != null)
            {
                try
                {
                    cb(id, manuallyStop);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            if (cache && player.Trans != null)
            {
                LocalLog("StopEffectInternal() 缓存特效 id:{0} timerID:{1}", id, player.TimerId);
                player.Trans.parent = mCachedTransformRoot;
                player.node = null;
                mCachedEffects.Enqueue(player);
            }
            else if (player.Trans != null)
            {
                LocalLog("StopEffectInternal() 销毁特效 id:{0} timerID:{1}", id, player.TimerId);
                GameObject.Destroy(player.Trans.gameObject);
            }

            // The instance's destroy listener is cleared before the unloader gets it, so
            // destroying the instance does not stop the id again.
            if (player.Fx != null)
            {
                var ep = player.Fx.GetComponent<EffectParameters>();
                if (ep != null)
                {
                    ep.id = 0;
                    ep.SetDestroyListener(null);
                }
                else
                {
                    Debug.LogError("StopEffectInternal() No Component");
                }

                mEffectUnloader(player.Fx);
            }

            player.Reset();
        }

        /// <summary>
        /// Destroys every loading and playing holder at once, with any instance under it, and
        /// cancels their timers before emptying the cache. No finish callbacks run and nothing goes
        /// to the unloader.
        /// </summary>
        public void ForceClear()
        {
            var loadingIds = System.Linq.Enumerable.ToArray(mLoadingEffects.Keys);
            foreach (var id in loadingIds)
            {
                var data = mLoadingEffects[id];
                TimerBase<Timer>.Unregister(data.TimerId);
                if (data.Trans != null && !data.Trans.Equals(null))
                {
                    UnityEngine.Object.DestroyImmediate(data.Trans.gameObject);
                }
            }
            // A load finishing after this finds its id gone and hands the instance to the
            // unloader.
            mLoadingEffects.Clear();

            // Keys are copied because entries are removed in the loop. Each id is removed before
            // its holder is destroyed, so the instance's destroy listener finds no entry.
            var playingIds = System.Linq.Enumerable.ToArray(mPlayingEffects.Keys);
            foreach (var id in playingIds)
            {
                var data = mPlayingEffects[id];
                mPlayingEffects.Remove(id);
                TimerBase<Timer>.Unregister(data.TimerId);
                if (data.Trans != null && !data.Trans.Equals(null))
                {
                    UnityEngine.Object.DestroyImmediate(data.Trans.gameObject);
                }
            }
            mPlayingEffects.Clear();

            ReleaseUnused();

            LocalLog("FoceClear() 结束");
        }

        /// <summary>
        /// Destroys every cached holder immediately and empties the queue; active effects are
        /// untouched.
        /// </summary>
        public void ReleaseUnused()
        {
            foreach (var data in mCachedEffects)
            {
                if (data.Trans != null && !data.Trans.Equals(null))
                {
                    UnityEngine.Object.DestroyImmediate(data.Trans.gameObject);
                }
                LocalLog("ReleaseUnused() 销毁缓存中特效");
                data.Reset();
            }
            mCachedEffects.Clear();
        }

        /// <summary>
        /// The root is deactivated so parked holders stay hidden, and like them it survives scene
        /// loads.
        /// </summary>
        void CreateCachedRoot()
        {
            GameObject go = new GameObject("Cached Effect Root");
            UnityEngine.Object.DontDestroyOnLoad(go);
            mCachedTransformRoot = go.transform;
            mCachedTransformRoot.localPosition = Vector3.zero;
            mCachedTransformRoot.localRotation = Quaternion.identity;
            mCachedTransformRoot.localScale = Vector3.one;
            go.SetActive(false);
        }

        /// <summary>
        /// Runs when an instance is destroyed outside the manager; the id stops without caching, so
        /// its holder is destroyed too.
        /// </summary>
        void OnEffectDestroyed(EffectParameters ep)
        {
            StopEffectInternal(ep.id, false, false);
        }

        /// <summary>
        /// Nodes that compare equal to null are skipped, leaving the effect where it was last
        /// placed.
        /// </summary>
        void UpdateFollow(float deltaTime)
        {
            foreach (var data in mPlayingEffects.Values)
            {
                if (data.attach == eAttachType.Follow && data.node != null)
                {
                    FlushFxTransform(data);
                }
            }
        }

        /// <summary>
        /// True from the PlayEffect call until the stop, including while loading or delayed.
        /// </summary>
        public bool IsPlaying(int id)
        {
            return mPlayingEffects.ContainsKey(id) || mLoadingEffects.ContainsKey(id);
        }

        void LocalLog(string format, params object[] args)
        {
            Debug.Log(string.Format(format, args));
        }

        /// <summary>
        /// Per-play state of one holder. Reset clears the per-play fields; node, attach mode,
        /// offset and rotation are overwritten by the next play.
        /// </summary>
        class FxPlayingData
        {
            public float StartTime;
            public Transform Trans;
            public Transform node;
            public eAttachType attach;
            public Vector3 offset;
            public bool useRot;
            public Quaternion rot;
            public GameObject Fx;
            public EffectFinishDelegate Callback;
            /// <summary>
            /// Holds the delay timer until the start, then the duration timer; 0 when none was
            /// registered.
            /// </summary>
            public ulong TimerId;
            public Animation Animation;
            /// <summary>
            /// Clip queued before the instance was active, played when the effect starts.
            /// </summary>
            public string Anim;

            public void Reset()
            {
                StartTime = 0.0f;
                Fx = null;
                Callback = null;
                TimerId = 0;
                Animation = null;
                Anim = null;
            }
        }
    }
}
