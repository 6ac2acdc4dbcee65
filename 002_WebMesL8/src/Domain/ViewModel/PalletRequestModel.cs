/*
 * Request and row models for pallet-level work: barcode creation for a work order, container
 * delivery, pallet warehousing, bulk import of module electrical test rows, saving and searching
 * module review verdicts, and grouping serials onto a pallet at a workstation. The import and
 * verdict types wrap lists of row objects whose Chinese-named string properties are the keys that
 * incoming data binds to, so each row class must keep the exact names the client sends.
 * searchComponentVerdictList carries query fields followed by the same eleven columns as
 * ComponentVerdictList.
 */
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 生成条码的请求模型
    /// </summary>
    public class CreateCodeModel
    {
        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkOrder { get; set; }

        /// <summary>
        /// W
        /// </summary>
        public string AreaCode { get; set; }
    }

    /// <summary>
    /// 送货处理的请求模型
    /// </summary>
    public class DeliverGoodsModel
    {
        /// <summary>
        /// 集装箱
        /// </summary>
        public string Container { get; set; }

        /// <summary>
        /// 用户
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 客户ID
        /// </summary>
        public string Customer { get; set; }
    }

    /// <summary>
    /// 入库的请求类
    /// </summary>
    public class WarehousingModel
    {
        /// <summary>
        /// 组件托盘
        /// </summary>
        public string PalletNbr { get; set; }

        /// <summary>
        /// 用户
        /// </summary>
        public string UserName { get; set; }
    }

    /// <summary>
    /// 组件电性导入
    /// </summary>
    public class IVInportModel
    {
        /// <summary>
        /// 组件电性导入列表
        /// </summary>
        public List<IVInportData> list { get; set; }
    }
    
    /// <summary>
    /// 组件评审结果查询保存
    /// </summary>
    public class ComponentVerdictModel
    {
        /// <summary>
        /// 组件评审单列表
        /// </summary>
        public List<ComponentVerdictList> list { get; set; }
    }
    
    /// <summary>
    /// 组件评审单查询数据格式
    /// </summary>
    public class searchComponentVerdictList
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string serial_nbr { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string grade { get; set; }

        /// <summary>
        /// 评审时间
        /// </summary>
        public string create_date { get; set; }
        /// <summary>
        /// Unlike the three fields above, endtime has no description. Like create_date it is held
        /// as a plain string, so no date parsing or ordering check happens in this model.
        /// </summary>
        public string endtime { get; set; }

        /// <summary>
        /// These eleven properties repeat ComponentVerdictList one for one. A column added to
        /// either class must be added to the other so search results and saved rows keep the same
        /// shape.
        /// </summary>
        public string 序列号 { get; set; }
        public string 规格 { get; set; }
        public string 问题 { get; set; }
        public string 片位 { get; set; }
        public string 等级 { get; set; }
        public string 责任班组 { get; set; }
        public string 判定人 { get; set; }
        public string 时间 { get; set; }
        public string 备注 { get; set; }
        public string 评审结果 { get; set; }
        public string 小结 { get; set; }
    }
    
    /// <summary>
    /// 组件评审单列表
    /// </summary>
    public class ComponentVerdictList
    {
        /// <summary>
        /// One review row. Every field is a string, including 时间 and 评审结果, so dates and verdicts
        /// are kept as the client sends them, with no parsing or range check here.
        /// </summary>
        public string 序列号 { get; set; }
        public string 规格 { get; set; }
        public string 问题 { get; set; }
        public string 片位 { get; set; }
        public string 等级 { get; set; }
        public string 责任班组 { get; set; }
        public string 判定人 { get; set; }
        public string 时间 { get; set; }
        public string 备注 { get; set; }
        public string 评审结果 { get; set; }
        public string 小结 { get; set; }
    }


    /// <summary>
    /// 组件电性导入数据格式
    /// </summary>
    public class IVInportData
    {
        /// <summary>
        /// One imported test row with 51 string properties. Measured values such as Pmax, ISC and
        /// VOC stay text here, so any numeric conversion or validation must happen where the rows
        /// are consumed.
        /// </summary>
        public string 组件序列号 { get; set; }
        public string 工单号 { get; set; }
        public string 托盘号 { get; set; }
        public string 封装损失 { get; set; }
        public string 标准功率 { get; set; }
        public string 包装顺序 { get; set; }
        public string 测试日期 { get; set; }
        public string 测试时间 { get; set; }
        public string 测试机台号 { get; set; }
        public string 功率档位 { get; set; }
        public string 电流档位 { get; set; }
        public string EL等级 { get; set; }
        public string 最终等级 { get; set; }
        public string 降级原因 { get; set; }
        /// <summary>
        /// Pmax through SUN_REF are ASCII names among the Chinese ones. Like the rest they are
        /// plain strings, so a cell missing from the payload leaves the property null rather than
        /// zero.
        /// </summary>
        public string Pmax { get; set; }
        public string ISC { get; set; }
        public string VOC { get; set; }
        public string IPM { get; set; }
        public string VPM { get; set; }
        public string FF { get; set; }
        public string RS { get; set; }
        public string RSH { get; set; }
        public string EFF { get; set; }
        public string Envtmp { get; set; }
        public string Tmod { get; set; }
        public string SUN_REF { get; set; }
        public string 电池片厂家 { get; set; }
        public string 单片功率 { get; set; }
        public string 电池片颜色 { get; set; }
        public string 电池片等级 { get; set; }
        public string 电池片类型 { get; set; }
        public string 电池片效率档 { get; set; }
        public string 托盘状态 { get; set; }
        public string 片源用量 { get; set; }
        public string 额定功率 { get; set; }
        public string 投入产出比 { get; set; }
        public string 晶体类型 { get; set; }
        public string 片源规格 { get; set; }
        public string 订单号 { get; set; }
        public string 柜号 { get; set; }
        public string 焊接机台 { get; set; }
        public string 焊接过站时间 { get; set; }
        public string 叠层机台 { get; set; }
        public string 叠层过站时间 { get; set; }
        public string 层压机台 { get; set; }
        public string 层压过站时间 { get; set; }
        public string 装框机台 { get; set; }
        public string 装框过站时间 { get; set; }
        public string 全检机台 { get; set; }
        public string 全检过站时间 { get; set; }
        /// <summary>
        /// This is the last column of the row. QEL不良 mixes ASCII and Chinese in its name, and like
        /// EL等级 it must match the incoming key for the value to bind.
        /// </summary>
        public string QEL不良 { get; set; }
    }
    
    /// <summary>
    /// 组件成托请求
    /// </summary>
    public class GradingPackRequest
    {
        /// <summary>
        /// 机台ID
        /// </summary>
        public string WksId { get; set; }

        /// <summary>
        /// 托盘号
        /// </summary>
        public string PalletNbr { get; set; }
        /// <summary>
        /// 组件序列
        /// </summary>
        public string[] SerialNbr { get; set; }
    }
}
