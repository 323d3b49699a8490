/*
 * Reads numeric values by name from registered holder objects, using reflection on public instance
 * properties tagged with NumericVariableAttribute. Registering a holder records each tagged
 * property of a supported numeric type under its variable name. It also subscribes the delegate
 * given to the constructor to the holder's onValueChange event. GetVariableValue looks a name up,
 * invokes that property's getter and widens the result to double. DeleteNumericHolder and Clear
 * undo registration by removing both the name entries and the event subscription, and variable
 * names form one namespace shared by all holders of a reader.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Zalvinix.Common.NumericWatcher
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class NumericVariableAttribute : Attribute
    {
        /// <summary>
        /// The name the property is looked up by; within one reader it must be unique across all
        /// holders.
        /// </summary>
        public readonly string variable;

        public NumericVariableAttribute(string variable)
        {
            this.variable = variable;
        }
    }

    public class NumericPropertyReader
    {
		OnValueChangedDelegate mOnValueChanged;// 数值发生变化时调用的委托

		private Type mTypeDouble = typeof(double);
		private Type mTypeFloat = typeof(float);
		private Type mTypeLong = typeof(long);
		private Type mTypeULong = typeof(ulong);
		private Type mTypeInt = typeof(int);
		private Type mTypeUInt = typeof(uint);

		/// <summary>
		/// Records the declared property type so the boxed value can later be unboxed with the
		/// exact matching cast, since unboxing to any other numeric type throws.
		/// </summary>
		private enum eValueType
		{
			Double,
			Float,
			Long,
			ULong,
			Int,
			UInt,
		}

        private struct PropertyData
        {
            public INumericHolder holder;
            public PropertyInfo property;
            public eValueType valueType;
        }

        /// <summary>
        /// Maps each variable name to the holder and property it is read from.
        /// </summary>
        private Dictionary<string, PropertyData> mVarDict = new Dictionary<string, PropertyData>();
        /// <summary>
        /// Only holders that contributed at least one variable are kept here and subscribed.
        /// </summary>
        private List<INumericHolder> mHolders = new List<INumericHolder>();
        /// <summary>
        /// Scratch list for keys to remove, needed because a Dictionary cannot be changed while it
        /// is being enumerated; it is static, so all readers share it.
        /// </summary>
        private static List<string> temp_strings = new List<string>(16);
        //-----------------------------------------------------
        public NumericPropertyReader(OnValueChangedDelegate onValueChanged)
        {
            mOnValueChanged = onValueChanged;
        }

        public bool AddNumericHolder(INumericHolder holder)
        {
            bool foundVariable = false;
            // An already registered holder is rejected so its variables and subscription are not
            // added twice.
            if (this.mHolders.Contains(holder))
            {
                return false;
            }
            var type = holder.GetType();
            var attType = typeof(NumericVariableAttribute);
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);
            for (int i = 0, imax = properties.Length; i < imax; i++)
            {
                var property = properties[i];
                var att = Attribute.GetCustomAttribute(property, attType) as NumericVariableAttribute;
                if (att != null)
                {
                    // On a clash the earlier holder keeps the name and this property is logged and
                    // ignored.
                    if (mVarDict.ContainsKey(att.variable))
                    {
                        Debug.Log("NumericWatcher Duplicated variable name : !" + att.variable);
                    }
                    else
                    {
                        PropertyData data = new PropertyData();
                        Type propertyType = property.PropertyType;

						if(propertyType == mTypeDouble) {
							data.valueType = eValueType.Double;
						}
						else if(propertyType == mTypeFloat) {
							data.valueType = eValueType.Float;
						}
						else if(propertyType == mTypeLong) {
							data.valueType = eValueType.Long;
						}
						else if(propertyType == mTypeULong) {
							data.valueType = eValueType.ULong;
						}
						else if(propertyType == mTypeInt) {
							data.valueType = eValueType.Int;
						}
						else if(propertyType == mTypeUInt) {
							data.valueType = eValueType.UInt;
						}
						else {
							Debug.LogErrorFormat("NumericWatcher Invalid numeric type '{0}' of property '{1}({2})' !"
								, propertyType.Name, property.Name, att.variable
							);
							// A property of any other type, such as short or decimal, is skipped
							// without ending the scan.
							continue;
						}
						data.holder = holder;
                        data.property = property;

                        mVarDict.Add(att.variable, data);
                        foundVariable = true;
                    }
                }
            }
            // A holder with no usable tagged property is neither stored nor subscribed, and the
            // call returns false.
            if (foundVariable)
            {
                mHolders.Add(holder);
                if (mOnValueChanged != null) holder.onValueChange += (mOnValueChanged);
            }
            return foundVariable;
        }

        public bool DeleteNumericHolder(INumericHolder holder)
        {
            bool found = this.mHolders.Remove(holder);
            // An unregistered holder returns false with its event untouched.
            if (!found) return false;

            if (mOnValueChanged != null) holder.onValueChange -= this.mOnValueChanged;
            temp_strings.Clear();

			foreach (var kv in mVarDict) {
				if(kv.Value.holder == holder) {
					temp_strings.Add(kv.Key);
				}
			}
            var count = temp_strings.Count;
            for (int i = 0; i < count; i++)
            {
                this.mVarDict.Remove(temp_strings[i]);
            }

            temp_strings.Clear();
            holder.onValueChange -= this.mOnValueChanged;
            return count > 0;
        }

        public double GetVariableValue(string variableName)
        {
            PropertyData data;
            if (false == mVarDict.TryGetValue(variableName, out data))
            {
                Debug.LogWarningFormat("NumericWatcher Fail to get numeric value of '{0}' !", variableName);
                // NaN signals an unknown name, so callers can test the result with double.IsNaN.
                return double.NaN;
            }
            
            // The getter runs on every call; nothing is cached between reads.
            var o = data.property.GetValue(data.holder, null);
            double valDouble = double.NaN;
			switch(data.valueType) {
				case eValueType.Double:
					valDouble = (double)o;
				break;
				case eValueType.Float:
					valDouble = (float)o;
				break;
				// Long and ulong values beyond 2^53 lose precision when widened to double.
				case eValueType.Long:
					valDouble = (long)o;
				break;
				case eValueType.ULong:
					valDouble = (ulong)o;
				break;
				case eValueType.Int:
					valDouble = (int)o;
				break;
				case eValueType.UInt:
					valDouble = (uint)o;
				break;
			}
			return valDouble;
        }

        public void Clear()
        {
            // The constructor's delegate stays set after clearing, so holders can be added again
            // afterwards.
            this.mVarDict.Clear();
            if (mOnValueChanged != null)
            {
                for (int i = 0, imax = mHolders.Count; i < imax; ++i)
                {
                    mHolders[i].onValueChange -= mOnValueChanged;
                }
            }
            this.mHolders.Clear();
        }
    }

}
