/*
 * Insets its own RectTransform so the area inside keeps a width-to-height ratio between two chosen
 * limits, with equal margins on opposite sides. On enable it drops its cached root Canvas and
 * CanvasScaler and finds them again through the parent chain. It then recomputes the margins from
 * the root canvas pixel rect and the scaler's reference resolution. Margins are in reference units
 * and are exposed through Spaces.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace Zalvinix.Common.UI
{
    /// <summary>
    /// 画面のアスペクト比率を重複させることにより画面の比率を制限させるスクリプト
    /// 使い方@画面に表示するためのCanvasに子要素として設置する。親のCanvasで使っている Canvas ScalerはScale With Screen Sizeに設定する必要がある。
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    [ExecuteInEditMode]
    public class RatioRestrictor : MonoBehaviour
    {
        /// <summary>
        /// Names read width then height, so _9_16_ is portrait; values run from narrowest to
        /// widest.
        /// </summary>
        private enum eScreenRatios
        {
            _9_21_ = 0,
            _1_2_,
            _9_16_,
            _2_3_,
            _3_4_,
            _4_5_,
            _1_1_,
            _5_4_,
            _4_3_,
            _3_2_,
            _16_9_,
            _2_1_,
            _21_9_,
        }
        [SerializeField] private eScreenRatios m_MinRatio;
        /// <summary>
        /// By default the range spans the narrowest to the widest entry, so only screens beyond
        /// 9:21 or 21:9 get margins.
        /// </summary>
        [SerializeField] private eScreenRatios m_MaxRatio = eScreenRatios._21_9_;
        private RectTransform mRectTransform;
        private Rect mPrevPixelRect;
        private Vector2 mPrevResolution;
        private Canvas mRootCanvas;
        private CanvasScaler mRootCanvasScaler;
        public bool Changed { get; private set; }
        public Vector2 Spaces { get; private set; }
        private void Awake()
        {
            mRectTransform = transform as RectTransform;
        }
        private void OnEnable()
        {
            // Cleared so the lookups run again and pick up a parent changed since the last enable.
            mRootCanvas = null;
            mRootCanvasScaler = null;
            var _canvas = GetRootCanvas();
            var _scaler = GetRootCanvasScaler();
            if (_canvas != null && _scaler != null)
            {
                Refresh();
                mPrevPixelRect = _canvas.pixelRect;
                mPrevResolution = _scaler.referenceResolution;
            }
        }
        private void Update()
        {
            var _canvas = GetRootCanvas();
            var _scaler = GetRootCanvasScaler();
            Changed = _canvas != null && _scaler != null
                && (_canvas.pixelRect != mPrevPixelRect || _scaler.referenceResolution != mPrevResolution);
            if (Changed)
            {
                Refresh();
                mPrevPixelRect = _canvas.pixelRect;
                mPrevResolution = _scaler.referenceResolution;
            }
        }
        private void Refresh()
        {
            var _minRatio = GetRatio(m_MinRatio);
            var _maxRatio = GetRatio(m_MaxRatio);
            // Swapping lets the two limits be set in either order.
            if (_minRatio > _maxRatio)
            {
                var _tmp = _minRatio;
                _minRatio = _maxRatio;
                _maxRatio = _tmp;
            }
            var _canvas = GetRootCanvas();
            var _scaler = GetRootCanvasScaler();
            var _pixelRect = _canvas.pixelRect;
            var _ratio = _pixelRect.width / _pixelRect.height;
            var _spaces = Vector2.zero;
            // Too tall: a 1000x2500 rect (0.4) with min 9:16 and reference width 1080 gives
            // 1080*(2.5-1.778)≈780, halved to 390 top and bottom.
            if (_ratio < _minRatio)
            {
                _spaces.y = _scaler.referenceResolution.x * (_pixelRect.height / _pixelRect.width - 1 / _minRatio);
            }
            else if (_ratio > _maxRatio)
            {
                // Too wide: a 3000x1000 rect (3.0) with max 21:9 and reference height 1080 gives
                // 1080*(3-2.333)≈720, halved to 360 per side.
                _spaces.x = _scaler.referenceResolution.y * (_pixelRect.width / _pixelRect.height - _maxRatio);
            }
            // 両側が同じ割合になるように調整
            _spaces *= 0.5f;
            // Positive offsetMin and negated offsetMax shrink the rect equally inward; a ratio
            // inside the range resets both to zero.
            mRectTransform.offsetMin = _spaces;
            mRectTransform.offsetMax = -_spaces;
            Spaces = _spaces;
        }
        private float GetRatio(eScreenRatios _ratio)
        {
            switch (_ratio)
            {
                case eScreenRatios._9_21_: return 9f / 21f;
                case eScreenRatios._1_2_: return 1f / 2f;
                case eScreenRatios._9_16_: return 9f / 16f;
                case eScreenRatios._2_3_: return 2f / 3f;
                case eScreenRatios._3_4_: return 3f / 4f;
                case eScreenRatios._4_5_: return 4f / 5f;
                case eScreenRatios._1_1_: return 1f;
                case eScreenRatios._5_4_: return 5f / 4f;
                case eScreenRatios._4_3_: return 4f / 3f;
                case eScreenRatios._3_2_: return 3f / 2f;
                case eScreenRatios._16_9_: return 16f / 9f;
                case eScreenRatios._2_1_: return 2f;
                case eScreenRatios._21_9_: return 21f / 9f;
                // Unknown values fall back to a square ratio.
                default: return 1f;
            }
        }
        /// <summary>
        /// Climbs from the nearest parent Canvas to its root; a failed lookup leaves the cache
        /// null, so later calls search again.
        /// </summary>
        private Canvas GetRootCanvas()
        {
            if (mRootCanvas == null)
            {
                mRootCanvas = GetComponentInParent<Canvas>();
                if (mRootCanvas != null)
                {
                    mRootCanvas = mRootCanvas.rootCanvas;
                }
            }
            return mRootCanvas;
        }
        private CanvasScaler GetRootCanvasScaler()
        {
            if (mRootCanvasScaler == null)
            {
                var _canvas = GetRootCanvas();
                if (_canvas != null)
                {
                    mRootCanvasScaler = _canvas.GetComponent<CanvasScaler>();
                }
            }
            return mRootCanvasScaler;
        }
    }
}
