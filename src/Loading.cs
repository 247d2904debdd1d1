/*
 * Drives the loading screen. It waits loadingTime seconds, then starts an asynchronous load of the
 * named scene. Each frame, Update fills the progress image and slides the cow marker from
 * reference1 to reference2 in proportion to Time.time. Awake first copies the listed runtime files
 * into the Plugins folder under the data path when they are missing there.
 */
using System.Collections; 
using System.Collections.Generic; 
using UnityEngine; 
using UnityEngine.UI;  
using System.IO;  

   
   
//加载动画和资源
public  class Loading : MonoBehaviour
{
 
    public   Image  loadingpic;
    public   GameObject   loadingcow;
    public   GameObject   reference1;//黄线起点
    public   GameObject  reference2;//黄线终点


    /// <summary>
    /// Horizontal distance from reference1 to reference2, set in Start.
    /// </summary>
    private float size;
    string   levelName="TaoNiu";

    public float loadingTime =1;

    void Awake()
    {
        CheckMFCDll();
    }

    void Start()
    {
        StartCoroutine(loadScene());
        size = reference2.transform.position.x - reference1.transform.position.x;
    }

     IEnumerator loadScene()
    {
             
        yield return new WaitForSeconds(loadingTime);
            //允许异步的方式 事先加载
        yield return new WaitForEndOfFrame();
        // The wait, the end-of-frame yield and this call run in that order, so the scene loads
        // only after the bar has had time to fill.
        async = Application.LoadLevelAsync(levelName);
        yield return async;  
    }

     private   AsyncOperation  async;
     int progress = 0;

     void Update()
     { 
         // Time.time counts from application start, not from when this scene loaded. With
         // loadingTime 1, at 0.5 seconds the fill is 0.5 and the cow is halfway.
         float time = Time.time;
        if(time<0.01)
        {
        loadingpic.fillAmount = 0.01f;
        loadingcow.transform.position = reference1.transform.position  ;

        }
        if(time>=0.01&&time<=loadingTime)
        {
         loadingpic.fillAmount = time/loadingTime;  
         loadingcow.transform.position =reference1.transform.position + new Vector3(size * time/loadingTime, 0, 0);
        }
        else if(time>loadingTime)
        {
        loadingpic.fillAmount = 1 ;
        loadingcow.transform.position = reference2.transform.position  ;
        }
     }
     private void CheckMFCDll()
     {
         List<string> list = new List<string>();
         list.Add("msvcp90.dll");
         list.Add("msvcr90.dll");
         list.Add("mfc90.dll");
         list.Add("Microsoft.VC90.CRT.manifest");
         list.Add("Microsoft.VC90.MFC.manifest");
         string mfcDir = string.Empty;
         foreach (var fileName in list)
         {
             // A file is copied only when it is absent from Plugins and present at the source
             // path, and the copy overwrites any existing file.
             if (!File.Exists(Application.dataPath + "/Plugins/" + fileName) && File.Exists(Path.Combine(mfcDir, fileName)))
             {
                 File.Copy(Path.Combine(mfcDir, fileName), Path.Combine(Application.dataPath + "/Plugins/", fileName), true);
                 Debug.LogError("Scene1 File Copy :" + fileName);
             }
         }
     }
}
