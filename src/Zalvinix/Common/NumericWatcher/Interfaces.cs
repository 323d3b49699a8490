/*
 * Declares what NumericWatcher needs: a holder raises onValueChange with a variable name, and a
 * rule pairs two ReversePolish expressions with a comparison and receives completion changes.
 */
using Zalvinix.Common.Maths;

namespace Zalvinix.Common.NumericWatcher
{
    /// <summary>
    /// 数值的持有者
    /// </summary>
    public interface INumericHolder
    {
        event OnValueChangedDelegate onValueChange;
    }

    public delegate void OnValueChangedDelegate(string variable);

    /// <summary>
    /// 对比规则接口
    /// </summary>
    public interface IRule
    {
        ReversePolish statement1 { get; }
        eCompareOperation operation { get; }
        ReversePolish statement2 { get; }

        void OnCompleteChanged(bool completed);

        bool removeOnComplete { get; }

    }
}
