/*
 * Reads .db files from a data folder beside the application data, builds an AssetBundle from each
 * file's bytes in memory, and makes a centred Sprite from every texture it holds. The sprites go
 * into static name-keyed dictionaries on BgControl, UIControl and CowControl. Awake sets the
 * instance and the folder path, then Start runs LoadAllTexture, which loads the one combined
 * bundle and sends each texture to a dictionary by name fragment. LoadGameAssets instead reads ten
 * fixed files, each into one dictionary. A missing folder or file sets GameState.isComplete to
 * false, and the dictionaries fill only after the load methods have returned, as their coroutines
 * finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ResLoadControl : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and handed out by GetInstance, so it is null until this component has woken; if
    /// several ResLoadControl components exist, the last one to wake is kept.
    /// </summary>
    private static ResLoadControl _instance;
    /// <summary>
    /// Ends in "/" and is passed on by Start; the loaders split file paths on "/", so this trailing
    /// slash matters.
    /// </summary>
    private string dataPath;

    public static ResLoadControl GetInstance()
    {
        return _instance;
    }

    private void Awake()
    {
        _instance = gameObject.GetComponent<ResLoadControl>();
        this.dataPath = (Application.dataPath + "/dorvinixData/").Trim();
    }

    void Start()
    {
        // Only the combined startup bundle is loaded here; LoadGameAssets must be called
        // separately with a folder path.
        LoadAllTexture(dataPath);
    }

    void Update()
    {

    }

    /// <summary>
    /// 系统启动加载纹理:地面，计时器数字，绳子，猪在车数，过关猪数，过关金币，奖励金币，奖励猪创头像，玩家头像
    /// </summary>
    public void LoadAllTexture(string dataPath)
    {
        // A missing folder marks the game incomplete and leaves every dictionary untouched.
        if (!Directory.Exists(dataPath))
        {
            GameState.isComplete = false;
            return;
        }
        // GetFiles is not recursive, so only files directly inside the folder are seen.
        string[] files = Directory.GetFiles(dataPath);
        int pk = 0;
        foreach (string file in files)
        {
            Debug.Log("filePath:" + file);
            // The extension is whatever follows the last dot; for a name with no dot LastIndexOf
            // gives -1, so the whole path becomes endname and the file is skipped.
            string endname = file.Substring(file.LastIndexOf(".") + 1);
            // This takes the name after the last "/", which relies on dataPath ending in "/" as
            // Awake builds it. For example ".../dorvinixData/Game001BG.db" gives "Game001BG.db".
            string filename = file.Substring(file.LastIndexOf("/") + 1);
            // Replace strips every ".db" in the name, so "GameTextureRes.db" gives
            // "GameTextureRes".
            string filename2 = filename.Replace("." + endname, string.Empty);//不包含扩展名
            if (endname.Equals("db") && filename.Equals("GameTextureRes.db"))
            {
                pk = pk + 1;
                // The file is read whole and synchronously here; only the bundle work runs in the
                // coroutine, which files each texture by name fragment.
                StartCoroutine(LoadAllBundleByBytes(GetFileBytes(file), filename2));
            }
        }
        // pk counts name matches, not successful loads, so it is 0 or 1 here and a bundle that
        // fails later is not reported.
        if (pk < 1)
        {
            Debug.LogError("资源不完整");
            GameState.isComplete = false;
        }
        System.GC.Collect();
    }

    /// <summary>
    /// 游戏进入加载纹理:动态显示的物体
    /// </summary>
    public void LoadGameAssets(string dataPath)
    {
        if (!Directory.Exists(dataPath))
        {
            GameState.isComplete = false;
            return;
        }
        string[] files = Directory.GetFiles(dataPath);
        int pk = 0;
        foreach (string file in files)
        {
            Debug.Log("filePath:" + file);
            string endname = file.Substring(file.LastIndexOf(".") + 1);
            string filename = file.Substring(file.LastIndexOf("/") + 1);
            string filename2 = filename.Replace("." + endname, string.Empty);//不包含扩展名
            // Each of the ten fixed names feeds exactly one dictionary, so every texture in that
            // file lands there whatever its own name is.
            if (endname.Equals("db"))
            {
                if (filename.Equals("Game001BG.db"))
                {
                    pk = pk + 1;
                    StartCoroutine(LoadAllBundleByBytes(GetFileBytes(file), filename2, BgControl.groundsDty));
                }
                else if (filename.Equals("Game002CH.db"))
                {
                    pk = pk + 1;
                    StartCoroutine(LoadAllBundleByBytes(GetFileBytes(file), filename2, UIControl.cowHeadDty));
                }
                else if (filename.Equals("Game003CU.db"))
                {
                    pk = pk + 1;
                    StartCoroutine(LoadAllBundleByBytes(GetFileBytes(file),filename2, UIControl.clockNumDty));
                }
                else if (filename.Equals("Game004RN.db"))
                {
                    pk = pk + 1;
                    StartCoroutine(LoadAllBundleByBytes(GetFileBytes(file), filename2, UIControl.ropeNumDty));
                }
                else if (filename.Equals("Game005PN.db"))
                {
                    pk = pk + 1;
                    StartCoroutine(LoadAllBundleByBytes(GetFileBytes(file), filename2, UIControl.leftPayNumDty));
                }
                else if (filename.Equals("Game006PCN.db"))
                {
                    pk = pk + 1;
                    StartCoroutine(LoadAllBundleByBytes(GetFileBytes(file),filename2, UIControl.panelCNumDty));
                }
                else if (filename.Equals("Game007UH.db"))
                {
                    pk = pk + 1;
                    StartCoroutine(LoadAllBundleByBytes(GetFileBytes(file), filename2, UIControl.userHeadDty));
                }
                else if (filename.Equals("Game008EGN.db"))
                {
                    pk = pk + 1;
                    StartCoroutine(LoadAllBundleByBytes(GetFileBytes(file),filename2, UIControl.endGoldNumDty));
                }
                else if (filename.Equals("Game009PGN.db"))
                {
                    pk = pk + 1;
                    StartCoroutine(LoadAllBundleByBytes(GetFileBytes(file), filename2, UIControl.payGoldNumDty));
                }
                else if (filename.Equals("Game010SD.db"))
                {
                    pk = pk + 1;
                    StartCoroutine(LoadAllBundleByBytes(GetFileBytes(file), filename2,CowControl.cowShadowDty));
                }
            }
        }
        // All ten names must be present: a folder holding nine of them gives pk 9 and marks the
        // game incomplete, though the nine still load.
        if (pk != 10)
        {
            Debug.LogError("资源不完整");
            GameState.isComplete = false;
        }
        System.GC.Collect();
    }

    private IEnumerator LoadPrefabBundleByBytes(byte[] decryptedData, string fileName, Dictionary<string, Sprite> dictionary)
    {
        AssetBundleCreateRequest acr = AssetBundle.CreateFromMemory(decryptedData);
        // Yielding the request suspends the coroutine until Unity has built the bundle.
        yield return acr;
        if (acr.isDone)
        {
            // A sprite is made only when the bundle holds an asset named fileName.
            if (acr.assetBundle.Contains(fileName))
            {
                Texture2D texure = acr.assetBundle.LoadAsset(fileName, typeof(Texture)) as Texture2D;//存贮的格式是Texture2D格式
                // The rect spans the whole texture and the pivot (0.5, 0.5) puts the sprite's
                // origin at its centre.
                Sprite sprite = Sprite.Create(texure, new Rect(0, 0, texure.width, texure.height), new Vector2(.5f, .5f));
                // An existing key keeps its first sprite; a later duplicate is built but not
                // stored.
                if (!dictionary.ContainsKey(fileName))
                {
                    dictionary.Add(fileName,sprite);
                }
            }
        }
        // Unload(false) frees the bundle but keeps loaded textures alive, so the stored sprites
        // stay valid.
        acr.assetBundle.Unload(false);
        acr = null;
        // Releases assets that nothing references any more; textures held by sprites in the
        // dictionaries are kept.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public byte[] GetFileBytes(string filePath)
    {
        using (Stream stream = File.OpenRead(filePath))
        {
            // The buffer is sized to the full stream length, so the whole file is held in memory
            // at once.
            byte[] temp = new byte[stream.Length];
            int count = 0;
            // Read may return fewer bytes than asked, so the loop keeps reading from offset count
            // until the buffer is full.
            while (count < temp.LongLength)
            {
                count = count + stream.Read(temp, count, temp.Length - count);
            }
            return temp;
        }
    }

    private IEnumerator LoadAllBundleByBytes(byte[] decryptedData, string fileName, Dictionary<string, Sprite> dictionary)
    {
        AssetBundleCreateRequest acr = AssetBundle.CreateFromMemory(decryptedData);
        yield return acr;
        if (acr.isDone)
        {
            // LoadAllAssets loads every asset in the bundle synchronously in this frame.
            Object[] objs = acr.assetBundle.LoadAllAssets();
            foreach (Object obj in objs)
            {
                if (obj != null)
                {
                    Texture2D texure = obj as Texture2D;//存贮的格式是Texture2D格式
                    Sprite sprite = Sprite.Create(texure, new Rect(0, 0, texure.width, texure.height), new Vector2(.5f, .5f));
                    // Keys are the texture's own name trimmed of spaces; when names repeat across
                    // bundles, the first one loaded wins.
                    if (!dictionary.ContainsKey(texure.name.Trim()))
                    {
                        dictionary.Add(texure.name.Trim(), sprite);
                    }
                }
            }
            acr.assetBundle.Unload(false);
            acr = null;
            Resources.UnloadUnusedAssets();
        }
        System.GC.Collect();
    }

    /// <summary>
    /// Sends each texture to a dictionary by the first fragment its name contains, tested in the
    /// order below; a name matching none of them gets a sprite that is not stored anywhere.
    /// </summary>
    private IEnumerator LoadAllBundleByBytes(byte[] decryptedData, string fileName)
    {
        AssetBundleCreateRequest acr = AssetBundle.CreateFromMemory(decryptedData);
        yield return acr;
        if (acr.isDone)
        {
            Object[] objs = acr.assetBundle.LoadAllAssets();
            foreach(Object obj in objs)
            {
                if (obj != null)
                {
                    Texture2D texure = obj as Texture2D;//存贮的格式是Texture2D格式
                    Sprite sprite = Sprite.Create(texure, new Rect(0, 0, texure.width, texure.height), new Vector2(.5f, .5f));
                    // Contains, not StartsWith, is used, so a texture named "shadow_bg_1" goes to
                    // groundsDty because "bg_" is tested first.
                    if (texure.name.Contains("bg_"))
                    {
                        if (!BgControl.groundsDty.ContainsKey(texure.name.Trim()))
                        {
                            BgControl.groundsDty.Add(texure.name.Trim(), sprite);
                        }
                    }
                    else if (texure.name.Contains("clocknum_"))
                    {
                        if (!UIControl.clockNumDty.ContainsKey(texure.name.Trim()))
                        {
                            UIControl.clockNumDty.Add(texure.name.Trim(),sprite);
                        }
                    }
                    else if (texure.name.Contains("cowhead_"))
                    {
                        if (!UIControl.cowHeadDty.ContainsKey(texure.name.Trim()))
                        {
                            UIControl.cowHeadDty.Add(texure.name.Trim(),sprite);
                        }
                    }
                    else if (texure.name.Contains("endgoldnum_"))
                    {
                        if (!UIControl.endGoldNumDty.ContainsKey(texure.name.Trim()))
                        {
                            UIControl.endGoldNumDty.Add(texure.name.Trim(),sprite);
                        }
                    }
                    else if (texure.name.Contains("userhead_"))
                    {
                        if (!UIControl.userHeadDty.ContainsKey(texure.name.Trim()))
                        {
                            UIControl.userHeadDty.Add(texure.name.Trim(),sprite);
                        }
                    }
                    else if (texure.name.Contains("leftpaynum_"))
                    {
                        if (!UIControl.leftPayNumDty.ContainsKey(texure.name.Trim()))
                        {
                            UIControl.leftPayNumDty.Add(texure.name.Trim(), sprite);
                        }
                    }
                    else if (texure.name.Contains("panelnum_"))
                    {
                        if (!UIControl.panelCNumDty.ContainsKey(texure.name.Trim()))
                        {
                            UIControl.panelCNumDty.Add(texure.name.Trim(), sprite);
                        }
                    }
                    else if (texure.name.Contains("paygoldnum_"))
                    {
                        if (!UIControl.payGoldNumDty.ContainsKey(texure.name.Trim()))
                        {
                            UIControl.payGoldNumDty.Add(texure.name.Trim(), sprite);
                        }
                    }
                    else if (texure.name.Contains("ropenum_"))
                    {
                        if (!UIControl.ropeNumDty.ContainsKey(texure.name.Trim()))
                        {
                            UIControl.ropeNumDty.Add(texure.name.Trim(), sprite);
                        }
                    }else if (texure.name.Contains("shadow_"))
                    {
                        if (!CowControl.cowShadowDty.ContainsKey(texure.name.Trim()))
                        {
                            CowControl.cowShadowDty.Add(texure.name.Trim(), sprite);
                        }
                    }
                }
            }
            acr.assetBundle.Unload(false);
            acr = null;
            Resources.UnloadUnusedAssets();
        }
        System.GC.Collect();
    }

    /// <summary>
    /// 一次加载一个资源，要同时加载尽量先打开内存
    /// </summary>
    /// <param name="path">资源所在的文件夹</param>
    /// <param name="filenamecontain">资源名的头字符，根据这个加载资源</param>
    /// <param name="dictionary">存储加载好的资源</param>
    /// <returns></returns>
    public IEnumerator LoadResources(string path, string filenamecontain, Dictionary<string, Sprite> dictionary)
    {
        string[] files = Directory.GetFiles(path); //对应exe平级关系
        foreach (string file in files)
        {
            string endname = file.Substring(file.LastIndexOf(".") + 1);
            string filename = file.Substring(file.LastIndexOf("/") + 1);
            string filename2 = filename.Replace("." + endname, string.Empty);//不包含扩展名
            // The fragment may sit anywhere in the name and the extension is compared in lower
            // case, so "Head_1.PNG" with "Head_" passes and is keyed "Head_1".
            if ((filename.Contains(filenamecontain)) && (endname.ToLower().Equals("png")))
            {
                WWW w = new WWW("file://" + path + filename);
                // Yielding the WWW waits until the file has been read.
                yield return w;
                // Each read of w.texture makes a new texture, so it is read once.
                Texture2D texure = w.isDone ? w.texture : null;//存贮的格式是Texture2D格式
                if (texure != null)
                {
                    Sprite sp = Sprite.Create(texure, new Rect(new Vector2(0, 0), new Vector2(texure.width, texure.height)), new Vector2(.5f, .5f));
                    if (!dictionary.ContainsKey(filename2))
                    {
                        dictionary.Add(filename2, sp);
                    }
                }
                // Disposing the WWW frees the request; the texture stays alive through the sprite
                // that uses it.
                w.Dispose();
            }
        }
        // Runs once after every matching file has been handled, not after each one.
        System.GC.Collect();
    }
}
