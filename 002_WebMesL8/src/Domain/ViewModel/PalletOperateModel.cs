/*
 * Pairs one untyped pallet detail object with a list of untyped serial detail objects.
 */
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    public class PalletOperateModel
    {
        public object PalletDetail { get; set; }
        public List<object> SerialDetail { get; set; }
    }
}
