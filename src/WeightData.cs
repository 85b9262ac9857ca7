namespace ViceController
{
    /// <summary>
    /// 称重数据: the weighing values are put in with SetOtherData and sent as they are.
    /// </summary>
    public class WeightData : BaseData
    {
    }
}
