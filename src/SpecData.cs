using System;

namespace ViceController
{
    /// <summary>
    /// 特价商品显示数据
    /// </summary>
    public class SpecData
    {
        //商品编号
        public String ItemNo { get; set; }
        //商品名称
        public String ItemName { get; set; }
        //商品图片路径
        public String ItemPicPath { get; set; }
        //当前价格
        public String ItemPrice { get; set; }
        //特价
        public String ItemSpecPrice { get; set; }
    }
}
