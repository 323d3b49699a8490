/*
 * Scene singleton that hands out prefab instances by resource path through a single
 * ResourcesHolder and takes them back on release. Callers receive each instance through a delegate
 * and return it with DestroyItem rather than destroying it themselves.
 */
using Zalvinix.Common.Resource;
using UnityEngine;

public class ResourceLoadManager : MonoBehaviour
{
    public static ResourceLoadManager instance;
    private ResourcesHolder mResHolder;
    #region ItemPath
    private const string LITTLE_AJAX = "Prefab/Item/AjaxLittleItem";
    private const string ITEM_AJAX = "Prefab/Item/AjaxItem";
    private const string BOOM_ITEM = "Prefab/Item/boomItem";
    private const string DAMAGE_ITEM = "Prefab/Item/dmgItem";

    #endregion

    private void Awake()
    {
        // instance is assigned in Awake, so other components can use it only after this object has
        // awoken.
        instance = this;
        mResHolder = new ResourcesHolder();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    #region get_instance
    public void GetAjaxLittle(ResourcesHolder.OnResourcesLoadedDelegate<GameObject> act)
    {
        mResHolder.GetInstance<GameObject>(LITTLE_AJAX, act);
    }

    public void GetAjaxItem(ResourcesHolder.OnResourcesLoadedDelegate<GameObject> act)
    {
        mResHolder.GetInstance<GameObject>(ITEM_AJAX, act);
    }

    public void GetBoomItem(ResourcesHolder.OnResourcesLoadedDelegate<GameObject> act)
    {
        mResHolder.GetInstance<GameObject>(BOOM_ITEM, act);
    }

    public void GetDmgItem(ResourcesHolder.OnResourcesLoadedDelegate<GameObject> act)
    {
        mResHolder.GetInstance<GameObject>(DAMAGE_ITEM, act);
    }

    public void GetEnemy(string path, ResourcesHolder.OnResourcesLoadedDelegate<GameObject> act)
    {
        // Enemies supply their own prefab path; the other getters use the fixed paths above.
        mResHolder.GetInstance<GameObject>(path, act);
    }

    public void DestroyItem(GameObject go)
    {
        // Objects from any of the getters here are handed back through ReleaseInstance.
        mResHolder.ReleaseInstance(go);
    }
    #endregion

}
