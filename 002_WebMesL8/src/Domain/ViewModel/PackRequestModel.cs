/*
 * Plain request and result shapes for the joined-panel pages: a serial-and-line search, a result
 * with error, power, position and message text, a delete by position and line, a power lookup by
 * id, and a serial, workshop and line-type transfer. None has logic or initializers, so every
 * string starts null and every integer at zero.
 */
using System;
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// ipqc连板主页面查询请求model
    /// </summary>
    public class SearchPackMainModel
    {
        /// <summary>
        /// searialNum
        /// </summary>
        public string SerialNum { get; set; }

        /// <summary>
        /// 线别 左线为zuo，右线为you，不区分左右线为空
        /// </summary>
        public string Line { get; set; }
    }

    /// <summary>
    /// 取连板数据结果model
    /// </summary>
    public class PackDetailResult
    { 
        public string err { get; set; }
        public string mod_power { get; set; }
        public string sep_pos { get; set; }
        public string msg { get; set; }
        /// <summary>
        /// sep_pos_list sits beside the single sep_pos string, and this class keeps no link between
        /// the two.
        /// </summary>
        public List<string> sep_pos_list { get; set; }
    }

    /// <summary>
    /// 删除连板数据model
    /// </summary>
    public class DelPackDataModel
    {
        public int Position { get; set; }
        public string Line { get; set; }
    }

    /// <summary>
    /// 根据id查询该条数据的功率，电流等级
    /// </summary>
    public class SearchPowerModel
    {
        public Int32 Id { get; set; }
        public string WorkOrder { get; set; }
        public string Current { get; set; }
        public string SerialNum { get; set; }
    }

    /// <summary>
    /// CVM至BTC的传参
    /// </summary>
    public class LaminatSettingRequest
    {
        public string serial_nbr { get; set; }
        public string workshop { get; set; }
        public string linetype { get; set; }
    }
}
