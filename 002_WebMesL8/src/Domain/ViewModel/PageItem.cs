using System;
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 分页查询结果
    /// </summary>
    public class PageItem<T> where T:class,new()
    {
        /// <summary>
        /// 当前页
        /// </summary>
        public int Page { get; set; }

        /// <summary>
        /// 总记录数
        /// </summary>
        public int Total { get; set; }

        /// <summary>
        /// 每页条数
        /// </summary>
        public int PageSize { get; set; }
        /// <summary>
        /// 业务数据
        /// </summary>
        public List<T> DataList { get; set; }

        /// <summary>
        /// 业务数据
        /// </summary>
        public Object datas { get; set; }

    }
}
