/*
 * Exception for an invalid data model, holding a message and the model type involved. Static
 * factories build standard messages for a type, or report an invalid type when given null.
 */
using Apewer;
using Apewer.Source;
using System;

namespace One
{
    /// <summary>存在模型无效的异常。</summary>
    [Serializable]
    public class ModelException : Exception
    {
        private const string EmptyMessage = "（无消息）";
        /// <summary>
        /// Message returns the stored text rather than the base one; the constructor replaces a
        /// null or empty message with a placeholder, so it is never empty.
        /// </summary>
        public override string Message => _msg;
        private string _msg;
        private Type _model;
        public Type Model => _model;

        /// <summary>存在模型无效的异常。</summary>
        /// <param name="message">异常消息。</param>
        /// <param name="model">涉及的数据模型类型。</param>
        public ModelException(string message, Type model = null)
        {
            _msg = string.IsNullOrEmpty(message) ? EmptyMessage : message;
            _model = model;
        }

        public static ArgumentNullException InvalidType() => new ArgumentNullException("数据模型的类型无效。");

        /// <summary>
        /// These factories use the type only for its name in the message; Model stays null on the
        /// exceptions they return.
        /// </summary>
        public static ModelException InvalidStructure(Type model)
        {
            if (model == null) return new ModelException("数据模型的类型无效。");
            return new ModelException("类型 <" + model.Name + "> 的数据模型结构无效。");
        }

        public static ModelException InvalidTableName(Type model)
        {
            if (model == null) return new ModelException("数据模型的类型无效。");
            return new ModelException("类型 <" + model.Name + "> 不包含表名称。");
        }

        public static ModelException MissingKey(Type model)
        {
            if (model == null) return new ModelException("数据模型的类型无效。");
            return new ModelException("类型 <" + model.Name + "> 不包含 Key 属性的字段。");
        }

        public static ModelException MissingFlag(Type model)
        {
            if (model == null) return new ModelException("数据模型的类型无效。");
            return new ModelException("类型 <" + model.Name + "> 不包含 Flag 属性的字段。");
        }

        /// <summary>
        /// The generic forms pass typeof(TModel) to the matching Type overload.
        /// </summary>
        public static ModelException InvalidTableName<TModel>() => InvalidTableName(typeof(TModel));

        public static ModelException MissingKey<TModel>() => MissingKey(typeof(TModel));

        public static ModelException MissingFlag<TModel>() => MissingFlag(typeof(TModel));
    }
}
