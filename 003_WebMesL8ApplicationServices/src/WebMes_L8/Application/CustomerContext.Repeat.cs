/*
 * Chooses a CustomerStrategy once, in the constructor, from a customer code and forwards FuncA to
 * it. The readonly field keeps that choice for the object's whole lifetime.
 */
using System;
using WebMes_L8.Application.Stragedy;
using WebMes_L8.Application.Strategy.Customer;

namespace WebMes_L8.Application
{
    public class CustomerContext
    {
        private readonly CustomerStrategy _customerStrategy;
        public CustomerContext(string customer)
        {
            switch (customer)
            {
                case "ZX":
                    _customerStrategy = new ZxStrategy();
                    break;
                case "JY":
                    _customerStrategy = new JyStrategy();
                    break;
                default:
                    // Any other code, null included, fails construction, so FuncA never runs
                    // without a strategy.
                    throw new NullReferenceException("未匹配到类型");
            }
        }

        public string FuncA()
        {
            return _customerStrategy.FuncA();
        }
    }
}
