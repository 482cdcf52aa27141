/*
 * Keeps loaded AssetBundles in a dictionary keyed by asset name, so each bundle can be reused,
 * looked up, unloaded by itself or unloaded with all the others. Callers check with
 * isContainAssetBundleCache or fetch with getAssetBundleCache, which returns null on a miss, and
 * store new bundles with addAssetBundleCache.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssetLoader
{
	public class AssetLoaderCache:MonoBehaviour
	{
		Dictionary<string,AssetBundle> _asset_bundle_cache_dict = new Dictionary<string,AssetBundle>();

		public AssetLoaderCache ()
		{
		}

		//----------AssetBundleCache
		public bool isContainAssetBundleCache(string asset_name){
			if(null != this._asset_bundle_cache_dict){
				if(true == this._asset_bundle_cache_dict.ContainsKey(asset_name)){
					return true;
				}
			}
			return false;
		}
		public AssetBundle getAssetBundleCache(string asset_name){
			if(null != this._asset_bundle_cache_dict){
				if(true == this._asset_bundle_cache_dict.ContainsKey(asset_name)){
					return this._asset_bundle_cache_dict[asset_name];
				}
			}
			return null;
		}
		public void addAssetBundleCache(string asset_name ,AssetBundle asset_bundle){
			if(this._asset_bundle_cache_dict != null ){
				// A duplicate name is ignored, so the first bundle stays cached and the newly
				// passed one is neither stored nor unloaded here.
				if(false == this._asset_bundle_cache_dict.ContainsKey(asset_name)){
					this._asset_bundle_cache_dict[asset_name] = asset_bundle;
				}
			}
		}
		public void removeAssetBundleCache(string asset_name , bool auto_unload=true){
			if(this._asset_bundle_cache_dict != null ){
				if(true == this._asset_bundle_cache_dict.ContainsKey(asset_name)){
					var asset_bundle = this._asset_bundle_cache_dict[asset_name];
					// Unload(false) frees the bundle but leaves objects already loaded from it
					// alive; with auto_unload false the entry is only dropped from the dictionary.
					if(true == auto_unload){
						if(null != asset_bundle){
							asset_bundle.Unload(false);
						}
					}
					this._asset_bundle_cache_dict.Remove(asset_name);
				}
			}
		}

		/// <summary>
		/// Unlike removal, the caller chooses whether objects loaded from each bundle are destroyed
		/// too; the dictionary is emptied afterwards.
		/// </summary>
		public void purgeAssetBundleCache(bool unloadAllLoadedObjects=false){
			foreach(AssetBundle asset_bundle in this._asset_bundle_cache_dict.Values){
				asset_bundle.Unload(unloadAllLoadedObjects);
			}
			this._asset_bundle_cache_dict.Clear();

		}
	}
}
