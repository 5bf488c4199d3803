/*
 * Defines the contract each per-bundle operation meets: a reference count shared by callers, error
 * details for onErrorEvent, starting, state reporting, asset access and closing.
 */
using UnityEngine;

namespace Frog.AssetBundles
{
public abstract class AssetBundleOperationBase
{
	public int refCount;
	public WWWextention.WWWErrorCode errorCode { get; protected set; }
	public string errorMessage { get; protected set; }


	public abstract AssetBundleManager.LoadingState GetLoadingState();
	public abstract void Start();
	public abstract T GetAsset<T>() where T : UnityEngine.Object;
	public abstract void ChangeAssetType(AssetType _assetType);
	public abstract UnityEngine.Object[] GetAssetWithSubAssets<T>(string _assetName) where T : UnityEngine.Object;
	public abstract void Close( bool _unloadAllLoadedObjects = false );
}
}
