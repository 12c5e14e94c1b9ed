/*
 * Defines the serializable terms for query filters and sorting: operators, logic joins, value
 * types, directions, MemoryCondition records that can nest through SubCondition, SortParam, and an
 * expression-based QueryableOrderEntry.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace Common
{
    /// <summary>
    /// Like is member 0, the same as MemoryCondition's default Operator. Every member needs
    /// EnumMember to be sent.
    /// </summary>
    [DataContract]
    public enum MOperator
    {

        [EnumMember]
        Like,
        [EnumMember]
        NotLike,
        [EnumMember]
        Equal,
        [EnumMember]
        NotEqual,
        [EnumMember]
        LargeEqualThan,
        [EnumMember]
        LargeThan,
        [EnumMember] 
        LessEqualThan,
        [EnumMember] 
        LessThan,
        [EnumMember]
        Between,
        [EnumMember]
        In,
        [EnumMember]
        NotIn,
        [EnumMember]
        IsNull,
        [EnumMember]
        LikeIn,
        [EnumMember]
        NotLikeIn,
    }

    [DataContract]
    public enum MLogic
    {
        //Condition中逻辑运算符
        [EnumMember]
        And,
        [EnumMember]
        Or,
    }

    [DataContract]
    public enum MType
    {
        //value类型，由Condition中提供
        //string字符串
        //int整数
        //站位
        [EnumMember]
        Mstring,
        [EnumMember]
        Mint,
        [EnumMember]
        Mdatetime,
        [EnumMember]
        Mdouble,
        [EnumMember]
        Mnull
    }
    [DataContract]
    public enum Direction
    {
        [EnumMember]
        ASC,
        [EnumMember]
        DESC
    }

    public enum OperationEnum
    {
        Update,
        Create,
        Delete
    }

    /// <summary>
    /// DataContractSerializer does not run field initializers when it creates an instance, so
    /// members missing from a message keep type defaults. Type, Operator and Logic still come out
    /// as Mstring, Like and And because each is value 0. Field, however, arrives as null rather
    /// than "".
    /// </summary>
    [DataContract]
    public class MemoryCondition
    {
        [DataMember]
        public MType Type = MType.Mstring;
        [DataMember]
        public String Field = "";
        [DataMember]
        public MOperator Operator = MOperator.Like;
        [DataMember]
        public Object value = null;
        [DataMember]
        public MLogic Logic = MLogic.And;

        /// <summary>
        /// Lets conditions nest: a condition holds a group whose conditions may each hold their own
        /// group, with no depth limit in the shape.
        /// </summary>
        [DataMember]
        public SubCondition subCondition = null;
    }

    [DataContract]
    public class SubCondition
    {
        [DataMember]
        public MLogic toParentLogic = MLogic.And;
        /// <summary>
        /// This initializer is also skipped on deserialization, so a SubCondition received without
        /// l_Condition has it set to null.
        /// </summary>
        [DataMember]
        public List<MemoryCondition> l_Condition = new List<MemoryCondition>();
    }

     [DataContract]
    public class SortParam
    {
        //string字符串
        //int整数
        //站位
        [DataMember]
        public MType Type = MType.Mstring;
        [DataMember]
        public String Field = "";
        [DataMember]
        public Direction SortDirection = Direction.ASC;
    }
   

    /// <summary>
    /// Pairs a key-selector expression with a direction, and the one-argument constructor uses ASC.
    /// Neither constructor checks for null. It has no DataContract, so it is not part of service
    /// messages.
    /// </summary>
    public class QueryableOrderEntry<TSource, TKey>
    {
        private Expression<Func<TSource, TKey>> _expression = null;
        private Direction _orderDirection = Direction.ASC;

        public QueryableOrderEntry(Expression<Func<TSource, TKey>> expression)
        {
            this.Expression = expression;
            this.OrderDirection = Direction.ASC;
        }


        public QueryableOrderEntry(Expression<Func<TSource, TKey>> expression, Direction orderDirection)
        {
            this.Expression = expression;
            this.OrderDirection = orderDirection;
        }


        public Expression<Func<TSource, TKey>> Expression
        {
            get
            {
                return _expression;
            }
            set
            {
                _expression = value;
            }
        }

        public Direction OrderDirection
        {
            get
            {
                return _orderDirection;
            }
            set
            {
                _orderDirection = value;
            }
        }
    }
}
