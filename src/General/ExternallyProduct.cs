namespace Seal.General
{
    /// <summary>
    /// 製品が依存する外部製品
    /// </summary>
    public class ExternallyProduct
    {
    }
}
