/*
 * Picks a customer-specific strategy once, from a customer code, and forwards FuncA calls to it,
 * so callers never branch on the customer themselves.
 */
using System;
using WebMes_L8.Application.Strategy.Customer;
using WebMes_L8.Application.Stragedy;

namespace WebMes_L8.Application
{
    public class CustomerContext
    {
        private readonly CustomerStrategy _customerStrategy;
        public CustomerContext(string customer)
        {
            // Matching is exact and case-sensitive, so "zx", an empty string or a null code all
            // fall to the default branch and make construction throw.
            switch (customer)
            { 
                case "ZX":
                    _customerStrategy = new ZxStrategy();
                    break;
                case "JY":
                    _customerStrategy = new JyStrategy();
                    break;
                default:
                    throw new NullReferenceException("未匹配到类型");
            
            }
        }

        public string FuncA()
        {
            return _customerStrategy.FuncA();
        }
    }
}
