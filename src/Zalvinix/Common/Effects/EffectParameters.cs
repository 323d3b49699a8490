/*
 * Attaches an effect's id and configured lifetime to its instance and reports the object's
 * destruction to one listener, which EffectManager sets while the effect plays.
 */
using System;
using UnityEngine;

namespace Zalvinix.Common.Effects
{
    public class EffectParameters : MonoBehaviour
    {
        [SerializeField]
        float m_Duration = 0;
        public float duration { get { return m_Duration; } }

        Action<EffectParameters> onDestroyed;

        public int id { get; set; }

        void OnDestroy()
        {
            if (onDestroyed != null)
            {
                onDestroyed(this);
            }
        }

        public void SetDestroyListener(Action<EffectParameters> action)
        {
            onDestroyed = action;
        }
    }
}
