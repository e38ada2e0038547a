/*
 * Posts a score to Facebook only when it beats the stored one. UploadFacebook saves the score and
 * asks for the current scores. The retrieval callback reads the last score entry in the JSON reply
 * and posts the new score if it is higher. isFb stays true while these requests run and is cleared
 * at each end point.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;

public class ServerDataExchanger : MonoBehaviour {
    public static bool isFb = false;
	static int score = 0;

    public static void UploadFacebook(int s)
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
			isFb = true;
			score = s;
            FB.API("/me/scores?fields=score", Facebook.HttpMethod.GET, FBScoreRetrievalCallBack);
        }
    }
    
    static void FBScoreRetrievalCallBack(FBResult result)
	{
		if( result.Error!= null )
        {
            //Handle Error
            Debug.Log( "Update Score: Not retrieved old"  );
			isFb = false;
            return;
		}


		Debug.Log (result.Text);

		Dictionary<string, object> dict = (Dictionary<string, object>) Json.Deserialize(result.Text);
		// With no score entry, high stays -1, so any score of 0 or more is posted; a stored 120
		// against a new 150 posts "150".
		int high=-1;

		foreach (string key in dict.Keys) {
			List<object> list = dict[key] as List<object>;
			if (list == null)
				continue;
			foreach(object lst in list){
				Dictionary<string, object> dict2 = (Dictionary<string, object>) lst;

				if(dict2.ContainsKey("score")){
					string value = dict2["score"].ToString();
					Debug.Log("YYYYYY: "+value);

					high = int.Parse(value);
                    Debug.Log("Score found");
				}
			}
		}

        if (high < score)
        {
            var fbScore = new Dictionary<string, string>();
            fbScore.Add("score", "" + score);

            FB.API("/me/scores",Facebook.HttpMethod.POST, FBScoreUpdateCallBack,fbScore);
        }
        else
			isFb = false;

	}

    static void FBScoreUpdateCallBack(FBResult result)
    {
		isFb = false;
        Debug.Log(result.Text);

    }
}
