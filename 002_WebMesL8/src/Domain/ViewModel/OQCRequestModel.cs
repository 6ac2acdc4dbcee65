using System;
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 获取铭牌请求实体
    /// </summary>
    public class GetNameplateModel
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string serial_nbr { get; set; }

        /// <summary>
        /// 功能路
        /// </summary>
        public string power_grade { get; set; }

        /// <summary>
        /// 铭牌代码
        /// </summary>
        public string Nameplate_Code { get; set; }

    }
    /// <summary>
    /// 铭牌校验
    /// </summary>
    public class NameplateCheckMode
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string serial_nbr { get; set; }

        /// <summary>
        /// 铭牌代码
        /// </summary>
        public string Nameplate_Code { get; set; }

        /// <summary>
        /// 工作站：PACK_OQC
        /// </summary>
        public string v_wks { get; set; }
        /// <summary>
        /// 半自动线上获取的装柜号
        /// </summary>
        public string container_nbr { get; set; }
        /// <summary>
        /// 获取班次
        /// </summary>
        public int v_shift_type { get; set; }
        /// <summary>
        /// 根据主料号获取PackRule中的PREFIX_STRING（前缀）
        /// </summary>
        public string v_prefix_string { get; set; }
        /// <summary>
        /// 根据主料号获取packrule（主料号+厂区ID+工作站[2020072101  PACK_OQC  MF1]）中的SEQ_LENGTH（序列号总位数28）-STATIC_STR_LENGTH（组件产地4+产线编码1+工厂0）-v_prefix_string前缀长度14位-Get_WATERCODE长度7=3
        /// </summary>
        public int v_seq_length { get; set; }
        /// <summary>
        /// 根据主料号获取PackRule中的SUFFIX_STRING（后缀）
        /// </summary>
        public string v_suffix_string { get; set; }
        /// <summary>
        /// 车间类别名称
        /// </summary>
        public string ClassTypeName { get; set; }
        /// <summary>
        /// 操作员信息
        /// </summary>
        public string OperatorInfo { get; set; }
        /// <summary>
        ///打印日期标签包装标记
        /// </summary>
        public string format_mark_labelid { get; set; }
        /// <summary>
        /// 检验合格时自动关闭小包装箱：N
        /// </summary>
        public int PackCloseNum { get; set; }
    }
    /// <summary>
    /// 固定栈板
    /// </summary>
    public class FixedPalletMode
    {
        /// <summary>
        /// 包装模式
        /// </summary>
        public int PackModel { get; set; } = 1;
        /// <summary>
        /// 序列号
        /// </summary>
        public string serial_nbr { get; set; }

        /// <summary>
        /// 铭牌
        /// </summary>
        public string Nameplate_Code { get; set; }

        /// <summary>
        /// 工作站：PACK_OQC
        /// </summary>
        public string v_wks { get; set; }
        /// <summary>
        /// 栈板号
        /// </summary>
        public string pallet_nbr { get; set; }
        /// <summary>
        /// 装柜号
        /// </summary>
        public string container_nbr { get; set; }
        /// <summary>
        /// 班次
        /// </summary>
        public string v_shift_type { get; set; }
        /// <summary>
        /// 日期标签包装标示
        /// </summary>
        public string format_mark_labelid { get; set; }
        /// <summary>
        /// 检验合格时自动关闭小包装箱：N
        /// </summary>
        public int PackCloseNum { get; set; }
        /// <summary>
        /// 车间类别名称
        /// </summary>
        public string ClassTypeName { get; set; }
        /// <summary>
        /// 操作员信息
        /// </summary>
        public string OperatorInfo { get; set; }
    }

    /// <summary>
    /// 序列号信息
    /// </summary>
    public class CheckserialInfo
    {
        /// <summary>
        /// 主料号
        /// </summary>
        public string v_product_code { get; set; }

        /// <summary>
        /// 序列号工序链
        /// </summary>
        public string v_current_process_idx { get; set; }
        /// <summary>
        /// SO状态
        /// </summary>
        public string v_serial_status { get; set; }

        /// <summary>
        /// 栈板号
        /// </summary>
        public string v_pallet_nbr { get; set; }
        /// <summary>
        /// 工艺路线
        /// </summary>
        public string v_process_group_id { get; set; }

        /// <summary>
        /// 栈板状态
        /// </summary>
        public string v_pallet_status { get; set; }
        /// <summary>
        /// 工位号
        /// </summary>
        public string v_pack_station { get; set; }
        /// <summary>
        /// 序列码长度
        /// </summary>
        public int? codelength { get; set; }
        /// <summary>
        /// 序列码长度管控标记
        /// </summary>
        public int? codelength_control_flag { get; set; }
        /// <summary>
        /// 	密码
        /// </summary>
        public string SecurityCode { get; set; }
        /// <summary>
        /// 	接线盒管控标记
        /// </summary>
        public int? jbox_control_flag { get; set; }
        /// <summary>
        /// 	接线盒状态
        /// </summary>
        public string jbox_status { get; set; }

    }

    /// <summary>
    /// 下道工序信息
    /// </summary>
    public class TypeInfo
    {
        /// <summary>
        /// 下一道工序
        /// </summary>
        public string v_next_wks_type { get; set; }
        /// <summary>
        /// 下一道工序说明
        /// </summary>
        public string v_next_wks_type_desc { get; set; }

    }

    /// <summary>
    /// Check结果模型
    /// </summary>
    public class CheckMode<T>
    {
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMsg { get; set; }
        /// <summary>
        /// UPS标志
        /// </summary>
        public string IsNeedUpdataSerialInfo { get; set; }

        /// <summary>
        /// pack_rule的规则：MM(主料号) CG(电池片等级) CS(容量/电流等级) CC(颜色) GZ(封装硅胶：有框无框SI) RZ(装柜工装:框长) PX(排序:正负代表产品批布局的方向)
        /// </summary>
        public string RuleString { get; set; }
        /// <summary>
        /// TH3000要用
        /// </summary>
        public int PackNum { get; set; }
        /// <summary>
        /// The payload type is chosen by the caller. ErrorMsg and the rule fields go with every
        /// result whatever T is.
        /// </summary>
        public T data { get; set; }
    }

    /// <summary>
    /// SO,Pallet,Pack打印用模型
    /// </summary>
    public class SerialInfoMode
    {
        /// <summary>
        /// 制造单号
        /// </summary>
        public string v_wo { get; set; }

        /// <summary>
        /// 电池和组件的制造单号混用的字段
        /// </summary>
        public string v_ex_wo { get; set; }

        /// <summary>
        /// 主料号
        /// </summary>
        public string v_product_code { get; set; }

        /// <summary>
        /// 功率档
        /// </summary>
        public string v_power_grade { get; set; }

        /// <summary>
        /// 电流档
        /// </summary>
        public string v_current_grade { get; set; }
        /// <summary>
        /// 颜色档
        /// </summary>
        public string v_mod_color { get; set; }
        /// <summary>
        /// 最终档
        /// </summary>
        public string v_final_grade { get; set; }

        /// <summary>
        /// 客户/客户订单
        /// </summary>
        public string v_sale_order { get; set; }

        /// <summary>
        /// 玻璃供应商
        /// </summary>
        public string v_glass_supplier { get; set; }

        /// <summary>
        /// 玻璃厚度
        /// </summary>
        public string v_glass_thickness { get; set; }

        /// <summary>
        /// 边框型号(边框厚度)
        /// </summary>
        public string v_frame_thickness { get; set; }

        /// <summary>
        /// 接线盒长度
        /// </summary>
        public string v_jbox_wirelength { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string v_cell_color { get; set; }

        /// <summary>
        /// 最大功率
        /// </summary>
        public string v_Pmax { get; set; }

        /// <summary>
        /// pack_rule的规则：MM(主料号) CG(电池片等级) CS(容量/电流等级) CC(颜色) GZ(封装硅胶：有框无框SI) RZ(装柜工装:框长) PX(排序:正负代表产品批布局的方向)
        /// </summary>
        public string packrule_string { get; set; }
        /// <summary>
        /// 接线盒状态
        /// </summary>
        public string jbox_status { get; set; }
        /// <summary>
        /// 扭力检测标志
        /// OK ,非OK
        /// </summary>
        public string ny_result { get; set; }

        /// <summary>
        /// 电池尺寸
        /// </summary>
        public string v_cell_size { get; set; }
        /// <summary>
        /// 电池类型
        /// </summary>
        public string v_cell_type { get; set; }
        /// <summary>
        /// 电池片板数
        /// </summary>
        public string v_cell_plate { get; set; }
        /// <summary>
        /// 背板类型
        /// </summary>
        public string v_bksheet_moduletype { get; set; }
        /// <summary>
        /// 电池片供应商
        /// </summary>
        public string v_cell_supplier { get; set; }
        /// <summary>
        /// 背板供应商
        /// </summary>
        public string v_bk_supplier { get; set; }
        /// <summary>
        /// PIV OK/NG
        /// </summary>
        public string piv_status { get; set; }
        /// <summary>
        /// 电池等级
        /// </summary>
        public string v_cell_grade { get; set; }
    }

    /// <summary>
    /// 电池片  组件信息
    /// </summary>
    public class AssemblyInfo
    {
        public string serial_nbr { get; set; }
        public string pallet_nbr { get; set; }
        public string workorder { get; set; }
        public string product_code { get; set; }
        /// <summary>
        /// Here power_grade is a nullable int, while other models in this file carry power grade as
        /// a string, so mapping between them needs a conversion.
        /// </summary>
        public int? power_grade { get; set; }
        public string current_grade { get; set; }
        /// <summary>
        /// Nullable decimals let a module with no IV reading stay distinct from a reading of zero.
        /// </summary>
        public decimal? pmax { get; set; }
        public decimal? ipm { get; set; }
        public decimal? isc { get; set; }
        public string el_grade { get; set; }
        public string exterior_grade { get; set; }
        public string final_grade { get; set; }
        public string cell_color_id { get; set; }
        public string cell_color_value { get; set; }
        public string power_code { get; set; }
        public string grade_code { get; set; }
        public string crys_type_id { get; set; }
        public string crys_type_value { get; set; }

        /// <summary>
        /// 组件颜色
        /// </summary>
        public string mod_color { get; set; }

        /// <summary>
        /// 包装分类
        /// </summary>
        public int? pallet_status { get; set; }
        /// <summary>
        /// 拼板计数
        /// -----现在是包装规则
        /// 驱动板RFID需要SUB_STRING(打印日期标签包装标示 形式为 xyyyCGSICXSCNNC ---x 是月份 yyyy 是年份 CG--电池档位 SI-是否有硅胶条 C-主料号标识 XSCN-组件容量档位 NN-是组件电池颜色C 无框管控)
        /// 打印
        /// 硅胶条（和扭力一起判定）pack_rule的第四位（Y/N）
        /// 主料号-code_product的前7位
        /// 电池类型值-pack_rule的12位（M/H）
        /// 玻璃厚度-pack_rule的11位（3.2mm/2.0mm）
        /// 组件容量（档位值）-pack_rule的13-14位（21W-26W）
        /// 短路电流-pack_rule的15-16位（40A-53A）
        /// </summary>
        public string packrule_string { get; set; }
        public string ex_workorder { get; set; }

        /// <summary>
        /// 物料代码
        /// </summary>
        public string material_code { get; set; }
    }

    /// <summary>
    /// 打印内容模型
    /// </summary>
    public class PlateResponse
    {
        /// <summary>
        /// 订单信息
        /// </summary>
        public List<object> OrderInfo { get; set; }
        /// <summary>
        /// 栈板已组装PCS
        /// </summary>
        public int palletCount { get; set; }
        /// <summary>
        /// 打印内容
        /// </summary>
        public string PrintTxt { get; set; }
        /// <summary>
        /// 拼板号
        /// </summary>
        public string PackNbr { get; set; }
        /// <summary>
        /// 模组信息------模组记录
        /// </summary>
        public List<object> PackList { get; set; }
        /// <summary>
        /// 产品型号
        /// </summary>
        public object StatusInfo { get; set; }
        /// <summary>
        /// TH3000要用
        /// </summary>
        public int PackNum { get; set; }
        /// <summary>
        /// 是否打印装柜标签
        /// </summary>
        public bool isPrint { get; set; } 
        /// <summary>
        /// mark
        /// </summary>
        public string MarkLable { get; set; }
    }

    /// <summary>
    /// 小包装箱模型
    /// </summary>
    public class PackInfoMode
    {
        public string jbox_type { get; set; }
        public string frame_length_desc { get; set; }
    }
    /// <summary>
    /// 栈板号申请
    /// </summary>
    public class NewPalletGet
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string v_serial { get; set; }
        /// <summary>
        /// 工站
        /// </summary>
        public string v_wks { get; set; }
        /// <summary>
        /// 制造单号
        /// </summary>
        public string v_workorder { get; set; }
        /// <summary>
        /// Holds the workorder before any substitution, kept separate from v_workorder. The
        /// spelling is used as it stands by serialized callers.
        /// </summary>
        public string v_workorder_orginal { get; set; }
        /// <summary>
        /// 主料号
        /// </summary>
        public string v_product_code { get; set; }
        /// <summary>
        /// Holds the product code before any substitution, kept separate from v_product_code.
        /// </summary>
        public string v_product_code_original { get; set; }
        /// <summary>
        /// 标签制造商编码
        /// </summary>
        public string v_mark_label { get; set; }
        /// <summary>
        /// 功率档
        /// </summary>
        public string v_power_grade { get; set; }
        /// <summary>
        /// 电流档
        /// </summary>
        public string v_current_grade { get; set; }
        /// <summary>
        /// 最终档
        /// </summary>
        public string v_final_grade { get; set; }
        /// <summary>
        /// IV测试档
        /// </summary>
        public string v_cell_color { get; set; }
        /// <summary>
        /// pack_rule的规则：MM(主料号) CG(电池片等级) CS(容量/电流等级) CC(颜色) GZ(封装硅胶：有框无框SI) RZ(装柜工装:框长) PX(排序:正负代表产品批布局的方向)
        /// </summary>
        public string v_packrule_string { get; set; }
        /// <summary>
        /// 班次
        /// </summary>
        public string v_shift_type { get; set; }
        /// <summary>
        /// 前缀
        /// </summary>
        public string v_prefix_string { get; set; }
        /// <summary>
        /// 序列号的长度
        /// </summary>
        public int v_seq_length { get; set; }
        /// <summary>
        /// 后缀
        /// </summary>
        public string v_suffix_string { get; set; }
        /// <summary>
        /// 栈板号
        /// </summary>
        public string palletNumber { get; set; }
        /// <summary>
        /// 满栈板数量
        /// </summary>
        public int FullNumber { get; set; }
        /// <summary>
        /// 班次
        /// </summary>
        public string Operators { get; set; }

        /// <summary>
        /// 物料代码
        /// </summary>
        public string material_code { get; set; }
        /// <summary>
        /// 装柜号
        /// </summary>
        public string v_container_nbr { get; set; }
    }
    /// <summary>
    /// 栈板号申请返回实体
    /// </summary>
    public class NewPalletNum
    {
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMsg { get; set; }
        /// <summary>
        /// 栈板号
        /// </summary>
        public string palletNum { get; set; }
    }

    /// <summary>
    /// 机台调换组件序列号
    /// </summary>
    public class PalletSerialReplace
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string SourceSerial { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string DestSerial { get; set; }
        /// <summary>
        /// 工站
        /// </summary>
        public string v_wks { get; set; }
    }

    /// <summary>
    /// nameplate_check
    /// </summary>
    public class Serial_info
    {
        /// <summary>
        /// Fields without a doc comment here are filled from the nameplate_check result named in
        /// the summary.
        /// </summary>
        public string v_current_var { get; set; }
        public string v_customer { get; set; }
        /// <summary>
        /// 制程代码
        /// </summary>
        public string v_serial_status { get; set; }
        /// <summary>
        /// 组瓶等级
        /// </summary>
        public string v_el_grade { get; set; }
        public string v_family_code { get; set; }
    }

    /// <summary>
    /// Holds the IV readings needed for the nameplate check as strings, as returned by the lookup.
    /// </summary>
    public class serial_iv
    {
        /// <summary>
        /// 最大功率电流
        /// </summary>
        public string v_current { get; set; }
        /// <summary>
        /// 电池模块表面温度
        /// </summary>
        public string v_surf_temp { get; set; }
        /// <summary>
        /// 最大发功率
        /// </summary>
        public string v_pmax { get; set; }
    }

    /// <summary>
    /// Inherits ErrorMsg from Error, so a failed lookup can be returned in the same shape as a
    /// successful one.
    /// </summary>
    public class SerInfo : Error
    {
        public string v_customer { get; set; }
        /// <summary>
        /// 功率档位
        /// </summary>
        public string v_power_grade { get; set; }
        /// <summary>
        /// 发电档位
        /// </summary>
        public string v_current_grade { get; set; }
        /// <summary>
        /// 系列号
        /// </summary>
        public string v_family_code { get; set; }
    }

    /// <summary>
    /// Power and grade values for nameplate use. v_pack_workorder is kept apart from any other
    /// workorder field.
    /// </summary>
    public class PowerInfo
    {
        /// <summary>
        /// 功率档位
        /// </summary>
        public string v_power_grade { get; set; }
        /// <summary>
        /// 发电档位
        /// </summary>
        public string v_current_grade { get; set; }
        public string v_el_grade { get; set; }
        public string v_pmax { get; set; }
        public string v_pack_workorder { get; set; }
    }



    /// <summary>
    /// Also derives from Error, so ErrorMsg travels alongside the module property fields.
    /// </summary>
    public class SerPropInfo : Error
    {
        public string v_module_weight { get; set; }

        public string v_module_size { get; set; }
        /// <summary>
        /// 电池组件档位
        /// 1-5档 5是最高档费
        /// </summary>
        public string v_power_choose { get; set; }
        /// <summary>
        /// 最大系统电压
        /// </summary>
        public string v_maxsys_vol { get; set; }
        /// <summary>
        /// 保险丝电影流
        /// </summary>
        public string v_fus_current { get; set; }
        /// <summary>
        /// 安全等级
        /// </summary>
        public string v_safety_grade { get; set; }
    }
    /// <summary>
    /// 电池片编码串数据
    /// </summary>
    public class StrandInfo
    {
        /// <summary>
        /// 设备编码
        /// </summary>
        public string device_code { get; set; }
        /// <summary>
        /// 电池片编码串数据
        /// </summary>
        public string zr21000 { get; set; }
        /// <summary>
        /// 返回的编码为小包装箱的排序方式
        /// </summary>
        public string position_data { get { return RemoveSpacesAndDigits(zr21000); } }
        /// <summary>
        /// 正则表达式过滤空格和数字
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public string RemoveSpacesAndDigits(string data)
        {
            // Null input stays null so that position_data reads as null when zr21000 is unset,
            // rather than throwing from Replace.
            if (data is null)
            {
                return null;
            }
            // Strips all spaces, then every digit, then leading commas only. For example " 1,a2,
            // b3" becomes ",a,b" after the first two steps and "a,b" after TrimStart. Trailing and
            // inner commas are kept, so a string made only of digits, spaces and commas ends up
            // empty, not null.
            return System.Text.RegularExpressions.Regex.Replace(data.Replace(" ", ""), @"\d", "")?.TrimStart(',');
        }
    }



    public class printresponse
    {
        public string printData { get; set; }
        public bool changeModuleName { get; set; }
        /// <summary>
        /// Holds the pallet entity from the L8 entity namespace, so it has the same shape as the
        /// stored pallet record.
        /// </summary>
        public WebMes_L8.Infrastructure.Entity.L8.pack_pallets palletInfo { get; set; }
    }
}
