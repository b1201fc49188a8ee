using UnityEngine;
using UnityEngine.Video;  

//需求： 视频预制|无缝切换视频|事先准备第二个视频循环播放|这样任
//意一个视频播放结束后就可以立刻切换至准备好的第二个视频，从而
//实现无缝切换视频
public class VideoPrepare : MonoBehaviour
{

    ///<summary>视频0指定挂载VideoPlayer组件并赋值player[0],视频1指定挂VideoPlayer组件赋值player[1],同时Video Clip添加或URL</summary>
    public VideoPlayer[] player;
    /// <summary> 视频当前是否为第一个视频在播放中 </summary>
    private bool isFirstPlaying = true;
    /// <summary> 播放到这个帧数进行视频切换 </summary>
    public long frame;
    private void Awake()
    {
    }
    void Start()
    {
        // The switch point is half of the playing clip's frame count, taken here for the first
        // and at each swap for the next. For example, 300 frames gives 150.
        frame = (long)player[0].frameCount / 2;
    }

    void Update()
    {
        VideoPlayer OlderVideo = isFirstPlaying ? player[0] : player[1];
        VideoPlayer NewlyVideo = isFirstPlaying ? player[1] : player[0];
        // Once the current clip passes the switch point, the other player is started and paused so
        // it is prepared before the current one stops.
        if (OlderVideo.frame > frame && !NewlyVideo.isPlaying)//如果这个视频播放到中间，并且，新视频还没有播放准备好
        {
            //下一个视频还没有播放则先播放然后暂停，因为不播放的时候不计算是否播放完成
            //不切换到下一个视频的原因是因为需要让下一个视频提前切换掉当前视频，否则切换视频会出现闪烁
            //这里是关键
            NewlyVideo.Play();
            NewlyVideo.Pause();
        }
        //完整播放并切换视频
        if (!OlderVideo.isPlaying)
        {
            // The new player moves to the origin and the old one moves out to (100,100), so only
            // one is in view. The swap happens in the frame the old clip stops playing.
            NewlyVideo.transform.localPosition = new Vector3(0, 0, 0);
            NewlyVideo.Play();
            // The flag flips here so the next Update treats the new player as the older one, and
            // the switch point becomes half of its clip.
            isFirstPlaying = !isFirstPlaying; //设置当前播放的视频
            frame = (long)NewlyVideo.frameCount / 2;
            OlderVideo.transform.localPosition = new Vector3(100, 100, 0);
        }



    }


}
