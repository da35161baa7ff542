/*
 * Acts as a data-bound view model that loads leaderboard rows and three text settings from
 * LeanCloud, handles rewarded-ad callbacks, and exposes change-notifying flags that open or close
 * the guide, comment, update and ad-loading panels. OnUserReady starts the four fetches without
 * awaiting them and then opens the guide. A finished video calls a cloud function, and the integer
 * it returns is submitted as a score through TTTapManager. The leaderboard fetch rebuilds
 * ItemList, sets the static MyScore and MyRank, and then uses MyRank to trim the list. A coroutine
 * started in OnStart counts AdLoadingSecond down once per second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ByteDance.Union;
using LeanCloud;
using LeanCloud.Storage;
using Peppermint.DataBinding;
using TapTap.Achievement;
using UnityEngine;

public class TTGameManager : BaseViewModel<TTGameManager>
{
    private bool _isLogin;
    private bool _capturing;
    private bool _showGuide;
    private bool _showComment;
    private bool _showUpdate;
    private bool _loadingAd;
    private byte _adLoadingSecond;
    private string _commentConfirmContent;
    private string _updateConfirmContent;
    private string _guideContent;
    /// <summary>
    /// Rows for the ranking view; 获取排行榜数据 clears and rebuilds this list on every fetch.
    /// </summary>
    public ObservableList<RankItemViewModel> ItemList { get; set; } = new ();
    
    /// <summary>
    /// These statics are shared by all instances and set only when the signed-in user appears in a
    /// leaderboard fetch. Otherwise they keep the value from the previous fetch.
    /// </summary>
    public static long MyScore = 0;
    public static long MyRank = 0;

    public bool IsLogin
    {
        get => this._isLogin;
        set => this.SetProperty<bool>(ref this._isLogin, value, nameof (IsLogin));
    }

    public bool Capturing
    {
        get => this._capturing;
        set => this.SetProperty<bool>(ref this._capturing, value, nameof (Capturing));
    }

    public bool ShowGuide
    {
        get => this._showGuide;
        set => this.SetProperty<bool>(ref this._showGuide, value, nameof (ShowGuide));
    }

    public bool ShowComment
    {
        get => this._showComment;
        set => this.SetProperty<bool>(ref this._showComment, value, nameof (ShowComment));
    }

    public bool ShowUpdate
    {
        get => this._showUpdate;
        set => this.SetProperty<bool>(ref this._showUpdate, value, nameof (ShowUpdate));
    }

    public bool LoadingAd
    {
        get => this._loadingAd;
        set => this.SetProperty<bool>(ref this._loadingAd, value, nameof (LoadingAd));
    }

    public byte AdLoadingSecond
    {
        get => this._adLoadingSecond;
        set => this.SetProperty<byte>(ref this._adLoadingSecond, value, nameof (AdLoadingSecond));
    }

    public string CommentConfirmContent
    {
        get => this._commentConfirmContent;
        set => this.SetProperty<string>(ref this._commentConfirmContent, value, nameof (CommentConfirmContent));
    }

    public string UpdateConfirmContent
    {
        get => this._updateConfirmContent;
        set => this.SetProperty<string>(ref this._updateConfirmContent, value, nameof (UpdateConfirmContent));
    }

    public string GuideContent
    {
        get => this._guideContent;
        set => this.SetProperty<string>(ref this._guideContent, value, nameof (GuideContent));
    }

    /// <summary>
    /// None of the four fetches is awaited, so they finish in any order. ShowGuide turns true
    /// before GuideContent arrives, and the guide text fills in when that property changes.
    /// </summary>
    public void OnUserReady()
    {
        this.获取排行榜数据();
        this.获取玩法介绍();
        this.获取评论提示();
        this.获取更新提示();
        this.ShowGuide = true;
    }


    /// <summary>
    /// Runs cloud function GetAdValue with rid and passes the integer in its "result" field to
    /// 更新积分. Only LCException is caught; it is logged, and no points are submitted.
    /// </summary>
    public async Task 获取广告积分(string rid)
    {
        // This is set before every call, so the function always targets the production
        // environment.
        LCCloud.IsProduction = true;
        
        Debug.LogFormat("**********------ test?" + rid);
        try
        {
            string FunctionName = "GetAdValue";

            var param = new Dictionary<string, object>();
            param.Add("rid", rid);

            var call = await LCCloud.Run(FunctionName, param);
            Debug.LogFormat("**********------ test A " + rid);
            foreach (KeyValuePair<string, object> p in call)
            {
                Debug.LogFormat("**********---------{0}={1}", p.Key, p.Value);
            }   
            // The unboxing cast needs a boxed int; any other type throws, and the catch below does
            // not handle that exception.
            var result = (int)call["result"];
            Debug.LogFormat("**********------ test result?" + result);
            更新积分(result);
        }
        catch (LCException e)
        {
            Debug.LogFormat("Test Error:" + e.Message);
        }
    }
    
    /// <summary>
    /// Records the show time first. The points request is started without awaiting it, so this
    /// method returns at once.
    /// </summary>
    public void OnVideoComplete(string rid)
    {
        TTAdManager.LastShowAt = DateTime.Now;
        获取广告积分(rid);
    }

    /// <summary>
    /// Walks a chain of three ad units: a failure on UnitId1 loads UnitId2, and a failure on
    /// UnitId2 loads UnitId3. A failure on any other unit ends the attempt.
    /// </summary>
    public void OnAdError(int code)
    {
        Debug.LogFormat("OnAdError : " + PangleManager.UnitId);
        if (PangleManager.UnitId == TTAdManager.Instance.UnitId1)
        {
            TTAdManager.Instance.LoadAd(5, TTAdManager.Instance.UnitId2);
        }
        else if (PangleManager.UnitId == TTAdManager.Instance.UnitId2)
        {
            TTAdManager.Instance.LoadAd(5, TTAdManager.Instance.UnitId3);
        }
        else
        {
            // When giving up, the method still records LastShowAt and hides the loading panel.
            TTAdManager.LastShowAt = DateTime.Now;
            Instance.LoadingAd = false;
            // Code 40042 gets the "too frequent" toast; every other code gets the "no ad found"
            // toast.
            if (code == 40042)
            {
                ToastManager.Instance.ShowToast("请求太频繁,请稍后再试");
            }
            else
            {
                ToastManager.Instance.ShowToast("未找到广告,请稍后再试");
            }
        }
    }

    
   /// <summary>
/// 获取排行榜数据
/// </summary>
/// <returns></returns>
public async Task 获取排行榜数据()
{
    // Requests up to ten entries of the "world" statistic for the current user, along with the
    // nickname and username keys.
    var rank = await LCLeaderboard.CreateWithoutData("world", "_User").GetResults(TTTapManager.User, -1, 0, 10, keys: new List<string>
    {
        "nickname",
        "username"
    });

    // The list is cleared outside the try, so an exception in the loop leaves only the rows added
    // before it.
    ItemList.Clear();
    
    try{

        // Rows are added from the highest rank number to the lowest.
        foreach (var item in rank.OrderByDescending(p => p.Rank))
        {
            string? name = (string?)item.User["nickname"];
            RankItemViewModel itemModel = new RankItemViewModel();
            itemModel.Score  = (long)item.Value;
            itemModel.Username = name;
            // Shifts the stored rank by one for display; for example, item.Rank 0 becomes 1.
            itemModel.Rank = item.Rank + 1;
            // A missing or empty nickname is replaced with a placeholder name.
            if (string.IsNullOrEmpty(itemModel.Username))
            {
                itemModel.Username = "匿名玩家";
            }

            if (item.User.Username == TTTapManager.User.Username)
            {
                itemModel.IsMe = true;
                MyScore = itemModel.Score;
                MyRank = itemModel.Rank;
                

                // The thresholds add up: a score of 12000 reaches ach001, ach002 and ach003 in one
                // pass. Reach is called again on every fetch.
                if (item.StatisticName == "world")
                {
                    if (MyScore >= 100)
                    {
                        TapAchievement.Reach("ach001");
                    }
                    if (MyScore >= 1000)
                    {
                        TapAchievement.Reach("ach002");
                    }
                    if (MyScore >= 10000)
                    {
                        TapAchievement.Reach("ach003");
                    }
                    if (MyScore >= 50000)
                    {
                        TapAchievement.Reach("ach004");
                    }
                    if (MyScore >= 200000)
                    {
                        TapAchievement.Reach("ach005");
                    }
                }
            }

            ItemList.Add(itemModel);
        }

        // Loops over a copy because removing from ItemList while enumerating it would throw. With
        // MyRank 3, ranks up to 8 stay and 9 and 10 are dropped; rows ranked above the user are
        // never removed.
        foreach (var item in ItemList.ToArray())
        {
            if (item.Rank - MyRank > 5)
            {
                ItemList.Remove(item);
            }
        }

        // A score of zero, which includes a first fetch where the user was not found, submits 10
        // through the same call that 更新积分 uses.
        if (MyScore == 0)
        {
            TTTapManager.Instance.StartUpdateStatisticsAsync(10);
        }
    }
    catch (Exception e)
    {
        Debug.LogFormat("------- error = " + e.Message);
    }
}

   /// <summary>
   /// 获取玩法介绍
   /// </summary>
   /// <returns></returns>
   public async Task 获取玩法介绍()
   {
       // Takes the first app_config row whose key is guide_content. If there is none, GuideContent
       // keeps its old value.
       var query = new LCQuery<LCObject>("app_config");
       query.WhereEqualTo("key", "guide_content");
       var item = await query.First();
       if (item != null)
       {
           GuideContent = item["value"].ToString();
       }
   }
   
   /// <summary>
   /// 获取评论提示
   /// </summary>
   /// <returns></returns>
   public async Task 获取评论提示()
   {
       // Same lookup as the guide text, using key comment_content.
       var query = new LCQuery<LCObject>("app_config");
       query.WhereEqualTo("key", "comment_content");
       var item = await query.First();
       if (item != null)
       {
           CommentConfirmContent = item["value"].ToString();
       }
   }
   
   /// <summary>
   /// 获取更新提示
   /// </summary>
   /// <returns></returns>
   public async Task 获取更新提示()
   {
       // Same lookup, using key update_content.
       var query = new LCQuery<LCObject>("app_config");
       query.WhereEqualTo("key", "update_content");
       var item = await query.First();
       if (item != null)
       {
           UpdateConfirmContent = item["value"].ToString();
       }
   }

   /// <summary>
   /// 获取广告积分 uses this to submit its reward value.
   /// </summary>
   public void 更新积分(long v)
   {
       TTTapManager.Instance.StartUpdateStatisticsAsync(v);
   }

   public void 打开介绍(bool open)
   {
       ShowGuide = open;
   }

   public void 打开评论(bool open)
   {
       ShowComment = open;
   }

   public void 打开更新(bool open)
   {
       ShowUpdate = open;
   }


   /// <summary>
   /// UserStop is always the opposite of the panel state: opening the panel clears it, and closing
   /// sets it.
   /// </summary>
   public void 打开广告加载页面(bool ok)
   {
       LoadingAd = ok;
       TTAdManager.UserStop = !ok;
   }
   
   
    public void 测试提示()
    {
        Components.CommonUi.Scripts.视图_礼物提示框.Instance.Show("价值不错", "积分+1000");
    }


    /// <summary>
    /// Starts the countdown once; it then runs for the life of the component.
    /// </summary>
    protected override void OnStart()
    {
        StartCoroutine(CountDown());
    }

    protected override void OnShowStart()
    {
    }

    protected override void OnShowFinished()
    {
    }

    protected override void OnHideStart()
    {
    }

    protected override void OnHideFinished()
    {
    }

    /// <summary>
    /// Every second, AdLoadingSecond drops by one until it reaches zero. The check stops the byte
    /// from wrapping around to 255.
    /// </summary>
    private IEnumerator CountDown()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.0f);
            if (AdLoadingSecond > 0)
            {
                AdLoadingSecond--;
            }
        }
    }

 
    /// <summary>
    /// Bindable row for one leaderboard entry; every setter raises a change notification through
    /// SetProperty.
    /// </summary>
    public class RankItemViewModel : BindableObject
    {
        private bool _isMe;
        private int _rank;
        private long _score;
        private string _username;

        public bool IsMe
        {
            get => this._isMe;
            set => this.SetProperty<bool>(ref this._isMe, value, nameof (IsMe));
        }

        public int Rank
        {
            get => this._rank;
            set => this.SetProperty<int>(ref this._rank, value, nameof (Rank));
        }

        public long Score
        {
            get => this._score;
            set => this.SetProperty<long>(ref this._score, value, nameof (Score));
        }

        public string Username
        {
            get => this._username;
            set => this.SetProperty<string>(ref this._username, value, nameof (Username));
        }
    }
}
