/// <summary>
/// 热更新的状态、进度和结果
/// </summary>
public interface GEHotUpdateListener
{
    void UpdateState(int state);

    void DownLoaderProgress(int current, int total);

    /// <summary>
    /// GEUpdateInlet answers Finish by loading its next level, and answers Fail only by logging.
    /// </summary>
    void Finish();

    void Fail();
}
