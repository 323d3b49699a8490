/*
 * Tracks rules that compare two ReversePolish expressions and notifies each rule when its result
 * flips. Values are read through a NumericPropertyReader, which is given OnValueChanged as its
 * change callback. A change to one variable re-evaluates only the rules indexed under that name in
 * mVar2Rules. Each rule sits in a pooled RuleData that remembers its last result, and
 * removeOnComplete rules are unindexed once true. Lists and RuleData objects are pooled in static
 * queues shared by all watchers, and Clear returns them.
 */
using System;
using System.Collections.Generic;
using Zalvinix.Common.Maths;

namespace Zalvinix.Common.NumericWatcher
{
    /// <summary>
    /// 数值监听器
    /// </summary>
    public class NumericWatcher
    {
        /// <summary>
        /// 热缓存
        /// </summary>
        private static List<string> temp_strings = new List<string>(16);
        /// <summary>
        /// 缓存数据
        /// </summary>
        private static List<RuleData> temp_rules = new List<RuleData>();
        /// <summary>
        /// 缓存区
        /// </summary>
        private static Queue<List<RuleData>> cached_rules = new Queue<List<RuleData>>(64);

        /// <summary>
        /// 持有者数据
        /// </summary>
        private NumericPropertyReader mValueReader;
        /// <summary>
        /// 记录关系
        /// </summary>
        private Dictionary<string, List<RuleData>> mVar2Rules = new Dictionary<string, List<RuleData>>();
        /// <summary>
        /// The reader's lookup method, stored once and assigned to both expressions before every
        /// evaluation.
        /// </summary>
        private ReversePolish.VariableGetterDelegate mVarGetter;

        public NumericWatcher()
        {
            mValueReader = new NumericPropertyReader(OnValueChanged);
            mVarGetter = mValueReader.GetVariableValue;
        }

        public bool AddNumericHolder(INumericHolder holder)
        {
            // Registration is delegated to the reader, and its result is returned unchanged.
            return mValueReader.AddNumericHolder(holder);
        }

        /// <summary>
        /// 删除
        /// </summary>
        public bool DeleteNumericHolder(INumericHolder holder)
        {
            return mValueReader.DeleteNumericHolder(holder);
        }

        /// <summary>
        /// 添加关系数据
        /// </summary>
        public bool AddRule(IRule rule)
        {
            // Overload that discards the initial result.
            bool completed;
            return AddRule(rule, out completed);
        }

        /// <summary>
        /// 添加关系数据
        /// </summary>
        public bool AddRule(IRule rule, out bool completed)
        {
            // Seeds the stored result with one evaluation, then indexes the rule under each
            // variable named in either expression. The out value is the current result, and no
            // OnCompleteChanged call is made for it. Returns false, and pools the wrapper, when no
            // variables are named or the rule is already indexed under all of them.
            temp_strings.Clear();

            completed = CheckCondition(rule.statement1, rule.operation, rule.statement2);
            var ruledata = RuleData.Get(rule);
            ruledata.Completed = completed;

            rule.statement1.GetVariables(temp_strings);
            rule.statement2.GetVariables(temp_strings);

            bool added = false;
            for (int i = 0, size = temp_strings.Count; i < size; i++)
            {
                var key = temp_strings[i];
                if (mVar2Rules.TryGetValue(key, out var rules))
                {
                    bool flag = false;
                    // A name listed twice is indexed once, because the second pass finds the rule
                    // already in its list.
                    for (int j = 0, sizej = rules.Count; j < sizej; j++)
                    {
                        if (rules[j].Rule == rule) { flag = true; break; }
                    }

                    if (!flag)
                    {
                        rules.Add(ruledata);
                        added = true;
                    }
                }
                else
                {
                    rules = null;
                    // Lists returned to the pool by Clear are reused before new ones are made.
                    if (cached_rules.Count > 0)
                    {
                        rules = cached_rules.Dequeue();
                    }
                    if (rules == null)
                    {
                        rules = new List<RuleData>();
                    }

                    rules.Add(ruledata);
                    mVar2Rules.Add(key, rules);
                    added = true;
                }
            }

            temp_strings.Clear();

            if (!added)
            {
                RuleData.Cache(ruledata);
            }

            return added;
        }

        /// <summary>
        /// 删除关系
        /// </summary>
        public bool DeleteRule(IRule rule)
        {
            // Removes the rule's wrapper, matched by IRule reference, from each of its variables'
            // lists, and returns true if any list held it. Variables are read again from the
            // expressions, so they must still name the ones used when the rule was added. Emptied
            // lists stay indexed.
            bool ret = false;
            RuleData removed = null;
            temp_strings.Clear();

            rule.statement1.GetVariables(temp_strings);
            rule.statement2.GetVariables(temp_strings);

            for (int i = 0, size = temp_strings.Count; i < size; i++)
            {
                var key = temp_strings[i];
                if (mVar2Rules.TryGetValue(key, out var rules))
                {
                    bool flag = false;
                    for (int j = 0, sizej = rules.Count; j < sizej; j++)
                    {
                        var ruledata = rules[j];
                        if (ruledata.Rule == rule)
                        { 
                            flag = true;
                            rules.RemoveAt(j);
                            removed = ruledata;
                            break;
                        }
                    }

                    if (flag) { ret = true; }
                }
            }

            temp_strings.Clear();

            if (removed != null)
            {
                RuleData.Cache(removed);
            }

            return ret;
        }

        /// <summary>
        /// 检测
        /// </summary>
        public bool CheckRule(IRule rule)
        {
            // Evaluates now without touching the stored result or calling OnCompleteChanged.
            return CheckCondition(rule.statement1, rule.operation, rule.statement2);
        }

        /// <summary>
        /// 清理 必须调用
        /// </summary>
        public void Clear()
        {
            // Clears the reader, pools every wrapper and per-variable list, then empties the
            // index.
            mValueReader.Clear();

            foreach (var rule in mVar2Rules)
            {
                var rules = rule.Value;
                for (int i = rules.Count - 1; i >= 0; i--)
                {
                    RuleData.Cache(rules[i]);
                }
                rules.Clear();
                cached_rules.Enqueue(rules);
            }
            mVar2Rules.Clear();
        }

        /// <summary>
        /// inner
        /// </summary>
        private void OnValueChanged(string variable)
        {
            // Called by the reader with the changed name; unknown names are ignored.
            if (!mVar2Rules.TryGetValue(variable, out var rules))
                return;

            temp_rules.Clear();

            //对比
            for (int i = 0, size = rules.Count; i < size; i++)
            {
                RuleData ruledata = rules[i];
                IRule rule = ruledata.Rule;
                bool completed = CheckCondition(rule.statement1, rule.operation, rule.statement2);

                // Only a flip notifies. For a rule x >= 10 stored false, x becoming 12 calls
                // OnCompleteChanged(true), then 15 calls nothing, and 3 calls it with false.
                if (ruledata.Completed != completed)
                {
                    ruledata.Completed = completed;
                    rule.OnCompleteChanged(completed);
                    // Collected here and removed after the loop, so the list being iterated is not
                    // changed during it.
                    if (rule.removeOnComplete && completed)
                    {
                        temp_rules.Add(ruledata);
                    }
                }
            }

            //处理已完成 需要删除的关系
            var count = temp_rules.Count;
            if (count > 0)
            {
                // A wrapper can sit in several variables' lists, so every list is scanned. Each is
                // scanned backwards so RemoveAt keeps the remaining indices valid, and a list
                // stops early once it has lost as many entries as were collected.
                foreach (var rule in mVar2Rules)
                {
                    var n = count;
                    for (int i = rule.Value.Count - 1; i >= 0; i--)
                    {
                        var ruledata = rule.Value[i];
                        if (temp_rules.Contains(ruledata))
                        {
                            rule.Value.RemoveAt(i);
                            n--;
                            if (n <= 0) { break; }
                        }
                    }
                }
                temp_rules.Clear();
            }
        }

        /// <summary>
        /// Evaluates both expressions with this watcher's getter and compares them with the plain
        /// operators, with no tolerance for EQ and NEQ. Any exception during evaluation yields
        /// false.
        /// </summary>
        private bool CheckCondition(ReversePolish s1, eCompareOperation op, ReversePolish s2)
        {
            bool ret = false;

            try
            {
                s1.variableGetterFunction = mVarGetter;
                s2.variableGetterFunction = mVarGetter;

                var d1 = s1.Calculate();
                var d2 = s2.Calculate();

                switch (op)
                {
                    case eCompareOperation.LT:   ret = d1 < d2; break;
                    case eCompareOperation.LTE:  ret = d1 <= d2; break;
                    case eCompareOperation.EQ:   ret = d1 == d2; break;
                    case eCompareOperation.GTE:  ret = d1 >= d2; break;
                    case eCompareOperation.GT:   ret = d1 > d2; break;
                    case eCompareOperation.NEQ:  ret = d1 != d2; break;
                }
            }
            catch { }


            return ret;
        }

        /// <summary>
        /// Pairs a rule with its last result; instances come from Get and go back through Cache
        /// into one static pool.
        /// </summary>
        private class RuleData
        {
            public IRule Rule { get; private set; }
            public bool Completed;

            /// <summary>
            /// 缓存数据
            /// </summary>
            private static Queue<RuleData> cached_instances = new Queue<RuleData>(64);

            private RuleData() { }

            /// <summary>
            /// Takes a pooled instance when one exists, else creates one, and resets Completed to
            /// false.
            /// </summary>
            public static RuleData Get(IRule rule)
            {
                RuleData ret = null;
                if (cached_instances.Count > 0)
                {
                    ret = cached_instances.Dequeue();
                }
                if (ret == null)
                {
                    ret = new RuleData();
                }
                ret.Rule = rule;
                ret.Completed = false;
                return ret;
            }

            /// <summary>
            /// A pooled instance has a null Rule, so caching it twice does not enqueue it twice.
            /// </summary>
            public static void Cache(RuleData data)
            {
                if (data == null || data.Rule == null) return;
                data.Rule = null;
                cached_instances.Enqueue(data);
            }
        }

    }

    /// <summary>
    /// 对比操作类型
    /// </summary>
    public enum eCompareOperation
    {
        LT,     // <
        LTE,    // <=
        EQ,     // ==
        GTE,    // >=
        GT,     // >
        NEQ,    // !=
    }

}
