/*
 * StackPalletRecord extended with a descriptions text that carries an empty Caption; it is marked
 * [Serializable] for runtime serialization.
 */
using Apewer;
using Apewer.Source;
using WebMes_L8.Infrastructure.Domain;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Serializable]
    public class StackPalletApplyIn : StackPalletRecord
    {
        [Caption("")]
        public string descriptions
        {
            get; set;
        }
    }
}
