/*
 * VirtualIdWriteDetail extended with a workorder string used to receive parameters back; the class
 * is marked [Serializable].
 */
using Apewer;
using Apewer.Source;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Serializable]
    public class virtualIddata : VirtualIdWriteDetail
    {
        /// <summary>
        /// 用于接收参数返回
        /// </summary>
        [Caption("用于接收参数返回")]
        public string workorder { get; set; }
    }
}
