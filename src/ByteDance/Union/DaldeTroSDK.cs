using UnityEngine;

namespace ByteDance.Union
{
    /// <summary>
    /// 广告类型
    /// </summary>
    public enum AdSlotType
    {
        /// <summary>
        /// 横幅广告
        /// </summary>
        Banner,
        /// <summary>
        /// 互动广告
        /// </summary>
        InteractionAd,
        /// <summary>
        /// 开屏广告
        /// </summary>
        Splash,
        /// <summary>
        /// 缓存开屏广告
        /// </summary>
        CachedSplash,
        /// <summary>
        /// 信息流广告（个性化模板广告）
        /// </summary>
        Feed,
        /// <summary>
        /// 激励广告
        /// </summary>
        RewardVideo,
        /// <summary>
        /// 全屏视频广告
        /// </summary>
        FullScreenVideo,
        /// <summary>
        /// 沉浸式广告（个性化模板视频广告）
        /// </summary>
        DrawFeed,
    }

    /// <summary>
    /// 广告方向
    /// </summary>
    public enum AdOrientation
    {
        //垂直
        Vertical,
        //水平
        Horizontal,
    }

    /// <summary>
    /// 开屏广告 点击或倒计时结束后回调接口
    /// </summary>
    public interface ISplashAdInteractionListener
    {
        /// <summary>
        /// 广告点击回调
        /// </summary>
        void OnAdClicked(int adInteractionType);

        /// <summary>
        /// 广告展示回调
        /// </summary>
        void OnAdShow(int adInteractionType);

        /// <summary>
        /// 开屏广告点击跳过回调
        /// </summary>
        void OnAdSkip();

        /// <summary>
        /// 开屏广告倒计时结束
        /// </summary>
        void OnAdTimeOver();
    }

    /// <summary> 
    /// 开屏广告 加载回调接口
    /// </summary>
    public interface ISplashAdListener
    {
        /// <summary>
        /// 出错回调
        /// </summary>
        void OnError(int code, string message);

        /// <summary>
        /// 开屏广告加载成功回调
        /// </summary>
        void OnSplashAdLoad(SplashAd ad);
    }

    /// <summary>
    /// Banner 点击后的回调
    /// </summary>
    public interface IBannerAdInteractionListener
    {
        /// <summary>
        /// 广告被点击之后产生的回调
        /// </summary>
        /// <param name="adType">广告类型</param>
        void OnAdClicked(int adType);

        /// <summary>
        /// 广告展示时的回调
        /// </summary>
        /// <param name="adType">广告类型</param>
        void OnAdShow(int adType);
    }

    /// <summary>
    /// Banner 加载广告的回调
    /// </summary>
    public interface IBannerAdListener
    {
        /// <summary>
        /// error 回调
        /// </summary>
        /// <param name="code">错误码</param>
        /// <param name="message">错误信息</param>
        void OnError(int code, string message);

        /// <summary>
        /// 加载成功 回调
        /// </summary>
        /// <param name="ad">广告回调</param>
        void OnBannerAdLoad(BannerAd ad);
    }

    /// <summary>
    /// Dislike
    /// </summary>
    public interface IDislikeInteractionListener
    {
        /// <summary>
        /// 个性化模块 广告展示Dislike时的回调
        /// </summary>
        /// <param name="reason">原因</param>
        /// <param name="value">自定义的字符串</param>
        void OnSelected(int reason, string value);

        /// <summary>
        /// 关闭 Dislike时的回调
        /// </summary>
        void OnCancel();
    }

    /// <summary>
    /// 绘制 接口
    /// </summary>
    public interface IDrawFeedAdListener
    {
        /// <summary>
        /// Error 回调
        /// </summary>
        /// <param name="code">错误码</param>
        /// <param name="message">错误信息</param>
        void OnError(int code, string message);

        /// <summary>
        /// Draw 加载成功 回调
        /// </summary>
        /// <param name="ads">广告List</param>
        void OnDrawFeedAdLoad(System.Collections.Generic.IList<DrawFeedAd> ads);
    }

    /// <summary>
    /// 信息流广告（个性化模板广告）交互
    /// </summary>
    public interface IExpressAdInteractionListener
    {
        /// <summary>
        /// 渲染成功回调
        /// </summary>
        void OnAdViewRenderSucc(ExpressAd ad, float width, float height);

        /// <summary>
        /// 渲染错误回调
        /// </summary>
        void OnAdViewRenderError(ExpressAd ad, int code, string message);

        /// <summary>
        /// 广告展示回调
        /// </summary>
        void OnAdShow(ExpressAd ad);

        /// <summary>
        /// 广告点击回调
        /// </summary>
        void OnAdClicked(ExpressAd ad);

        /// <summary>
        /// 广告关闭回调
        /// </summary>
        void OnAdClose(ExpressAd ad);
    }

    /// <summary>
    /// 信息流广告（个性化模板广告）回调
    /// </summary>
    public interface IExpressAdListener
    {
        /// <summary>
        /// 出错回调
        /// </summary>
        void OnError(int code, string message);

        /// <summary>
        /// 广告请求成功时的回调
        /// </summary>
        void OnExpressAdLoad(System.Collections.Generic.List<ExpressAd> ads);
    }

    /// <summary>
    /// 信息流广告
    /// </summary>
    public interface IFeedAdListener
    {
        /// <summary>
        /// 出错回调
        /// </summary>
        void OnError(int code, string message);

        /// <summary>
        /// 广告请求成功时的回调
        /// </summary>
        void OnFeedAdLoad(System.Collections.Generic.IList<FeedAd> ads);
    }

    /// <summary>
    /// 全屏视频播放状态回调接
    /// </summary>
    public interface IFullScreenVideoAdInteractionListener
    {
        /// <summary>
        /// 广告展示的时候回调
        /// </summary>
        void OnAdShow();

        /// <summary>
        /// 视频上报的时候回调
        /// </summary>
        void OnAdVideoBarClick();

        /// <summary>
        /// 广告关闭的时候回调
        /// </summary>
        void OnAdClose();

        /// <summary>
        /// 视频播放完毕的时候回调
        /// </summary>
        void OnVideoComplete();

        /// <summary>
        /// 视频播放被跳过的时候回调
        /// </summary>
        void OnSkippedVideo();

        /// <summary>
        /// 视频播放产生错误的时候回调
        /// </summary>
        void OnVideoError();
    }

    /// <summary>
    /// 全屏视频广告的监听
    /// </summary>
    public interface IFullScreenVideoAdListener
    {
        /// <summary>
        /// 出错回调
        /// </summary>
        void OnError(int code, string message);

        /// <summary>
        /// 广告加载成功
        /// </summary>
        void OnFullScreenVideoAdLoad(FullScreenVideoAd ad);

        /// <summary>
        /// 缓存视频加载成功
        /// </summary>
        void OnFullScreenVideoCached();

        /// <summary>
        /// 模板渲染 - 加载成功回调
        /// </summary>
        void OnExpressFullScreenVideoAdLoad(ExpressFullScreenVideoAd ad);
    }

    /// <summary>
    /// 插屏 广告加载　用户反馈列表回调
    /// </summary>
    public interface IInteractionAdInteractionListener
    {
        /// <summary>
        /// 广告被点击的时候回调
        /// </summary>
        void OnAdClicked();

        /// <summary>
        /// 广告展示的时候回调
        /// </summary>
        void OnAdShow();

        /// <summary>
        /// 广告被关闭的时候回调
        /// </summary>
        void OnAdDismiss();
    }

    /// <summary>
    /// 插屏 广告接口
    /// </summary>
    public interface IInteractionAdListener
    {
        /// <summary>
        /// Error 回调error code和message
        /// </summary>
        void OnError(int code, string message);

        /// <summary>
        /// 插屏广告加载成功的时候回调
        /// </summary>
        void OnInteractionAdLoad(InteractionAd ad);
    }

    /// <summary>
    /// native 的监听
    /// </summary>
    public interface INativeAdListener
    {
        /// <summary>
        /// 出错回调
        /// </summary>
        void OnError(int code, string message);

        /// <summary>
        /// 广告请求成功时的回调
        /// </summary>
        void OnNativeAdLoad(AndroidJavaObject list, NativeAd ad);
    }

    /// <summary>
    /// 激励广告交互
    /// </summary>
    public interface IRewardAdInteractionListener
    {
        /// <summary>
        /// 广告展示的时候
        /// </summary>
        void OnAdShow();

        /// <summary>
        /// 视频上报的时候
        /// </summary>
        void OnAdVideoBarClick();

        /// <summary>
        /// 广告关闭的时候
        /// </summary>
        void OnAdClose();

        /// <summary>
        /// 视频播放完毕的时候
        /// </summary>
        void OnVideoComplete();

        /// <summary>
        /// 视频播放产生错误的时候回调
        /// </summary>
        void OnVideoError();

        /// <summary>
        /// 激励视频奖励校验
        /// </summary>
        /// <param name="rewardVerify">激励视频奖励是否有效 true:有效，false:无效</param>
        /// <param name="rewardAmount">激励视频奖励数量</param>
        /// <param name="rewardName">激励视频奖励名称</param>
        void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName);
    }

    /// <summary>
    /// 激励视频广告
    /// </summary>
    public interface IRewardVideoAdListener
    {
        /// <summary>
        /// 出错回调
        /// </summary>
        void OnError(int code, string message);

        /// <summary>
        /// 激励视频广告
        /// </summary>
        void OnRewardVideoAdLoad(RewardVideoAd ad);

        /// <summary>
        /// 缓存视频加载成功
        /// </summary>
        void OnRewardVideoCached();

        /// <summary>
        /// 模板渲染 - 激励视频加载成功回调
        /// </summary>
        void OnExpressRewardVideoAdLoad(ExpressRewardVideoAd ad);
    }

    /// <summary>
    /// 视频监听
    /// </summary>
    public interface IVideoAdListener
    {
        /// <summary>
        /// 视频总大小读取成功，准备数据加载完成
        /// </summary>
        void OnVideoLoad(FeedAd feedAd);

        /// <summary>
        /// 视频播放失败
        /// </summary>
        /// <param name="errorCode">错误码</param>
        /// <param name="extraCode">异常码 ，用于标记具体出错位置</param>
        void OnVideoError(int errorCode, int extraCode);

        /// <summary>
        /// 视频播放开始
        /// </summary>
        void OnVideoAdStartPlay(FeedAd feedAd);

        /// <summary>
        /// （视频）暂停播放
        /// </summary>
        void OnVideoAdPaused(FeedAd feedAd);

        /// <summary>
        /// （视频）恢复播放
        /// </summary>
        void OnVideoAdContinuePlay(FeedAd feedAd);
    }

    /// <summary>
    /// 下载广告管理
    /// </summary>
    public interface IAppDownloadListener
    {
        /// <summary>
        /// 点击下载按钮
        /// </summary>
        void OnIdle();

        /// <summary>
        /// 开始下载
        /// </summary>
        void OnDownloadActive(long totalBytes, long currBytes, string fileName, string appName);

        /// <summary>
        /// 暂停下载
        /// </summary>
        void OnDownloadPaused(long totalBytes, long currBytes, string fileName, string appName);

        /// <summary>
        /// 下载出错
        /// </summary>
        void OnDownloadFailed(long totalBytes, long currBytes, string fileName, string appName);

        /// <summary>
        /// 下载完成
        /// </summary>
        void OnDownloadFinished(long totalBytes, string fileName, string appName);

        /// <summary>
        /// 下载完成且点击了安装
        /// </summary>
        void OnInstalled(string fileName, string appName);
    }
}
