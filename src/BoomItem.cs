/*
 * Plays a frame explosion animation once, then destroys its own object through
 * ResourceLoadManager.
 */
using Zalvinix.Common.Resource;
using UnityEngine;

public class BoomItem : MonoBehaviour
{
    [SerializeField]
    private FrameController _frame;

    public void PlayBoom()
    {
        _frame.PlayFrame(() =>
        {
            ResourceLoadManager.instance.DestroyItem(this.gameObject);
        }
        );
    }
}
