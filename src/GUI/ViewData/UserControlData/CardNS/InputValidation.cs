/*
 * Checks the public properties of T against their DataAnnotations validation attributes. The
 * static constructor runs once per closed type T and builds a lookup from property name to a
 * compiled value getter plus that property's attributes. Validate(source, columnName) looks up one
 * property and returns its failing messages joined into one string, which suits an IDataErrorInfo
 * indexer. Validate(source) walks every entry and collects the failing messages of all properties
 * into a list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;

namespace TachiFox.GUI.ViewData.UserControlData.CardNS
{
    public static class InputValidation<T> where T : IDataErrorInfo //T can be a Model or ViewModel
    {
        /// <summary>
        /// Keyed by property name with the default case-sensitive comparer. Only properties that
        /// carry at least one ValidationAttribute get an entry, so any other name finds nothing
        /// here.
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<Func<T, object>, ValidationAttribute[]>> mAllValidators;

        /// <summary>
        /// Add throws on a repeated property name, and inside a static constructor that fails
        /// initialization of the whole type.
        /// </summary>
        static InputValidation()
        {
            mAllValidators = new Dictionary<string, KeyValuePair<Func<T, object>, ValidationAttribute[]>>();

            var propertiyValidPairs = from pinf in typeof(T).GetProperties()
                                      let vattrs = GetValidations(pinf)
                                      where vattrs.Length != 0 //only validated properties 
                                      select new { Name = pinf.Name, PInfo = pinf, Validations = vattrs };
            foreach (var item in propertiyValidPairs)
            {
                mAllValidators.Add(item.Name, new KeyValuePair<Func<T, object>, ValidationAttribute[]>(CreateValueGetter(item.PInfo), item.Validations));
            }
        }

        /// <summary>
        /// Returns an empty string when the name has no entry or when every attribute accepts the
        /// value.
        /// </summary>
        public static string Validate(T source, string columnName)
        {
            KeyValuePair<Func<T, object>, ValidationAttribute[]> validatorsForColumn;
            if (mAllValidators.TryGetValue(columnName, out validatorsForColumn))
            {
                var value = validatorsForColumn.Key(source);
                // All failing messages are joined by newlines; a failing attribute without
                // ErrorMessage contributes its default message.
                var errorMessage = validatorsForColumn.Value.Where(v => !v.IsValid(value)).Select(v => (v.ErrorMessage ?? v.FormatErrorMessage(columnName))).ToArray();
                return string.Join(Environment.NewLine, errorMessage);
            }
            return string.Empty;
        }

        /// <summary>
        /// Each property's getter runs once per entry. Unlike the single-column overload, an
        /// attribute without ErrorMessage adds an empty string here rather than its formatted
        /// default.
        /// </summary>
        public static ICollection<string> Validate(T source)
        {
            var dicValidators = from pair in mAllValidators
                                let propName = pair.Key
                                let valFun = pair.Value.Key
                                let value = valFun(source)
                                let validatorsForColumn = pair.Value
                                from vdator in validatorsForColumn.Value
                                where !vdator.IsValid(value)
                                select vdator.ErrorMessage ?? "";
            return dicValidators.ToList();
        }

        private static ValidationAttribute[] GetValidations(PropertyInfo property)
        {
            // The cast holds because GetCustomAttributes with a Type argument returns an array of
            // that attribute type.
            return (ValidationAttribute[])property.GetCustomAttributes(typeof(ValidationAttribute), true);
        }

        /// <summary>
        /// Builds and compiles the lambda i =&gt; i.Property as object once per property, so later
        /// reads avoid reflection. Value-type results are boxed, so an int property holding 5
        /// yields a boxed 5.
        /// </summary>
        private static Func<T, object> CreateValueGetter(PropertyInfo property)
        {
            ParameterExpression instance = Expression.Parameter(typeof(T), "i");
            UnaryExpression convert = Expression.TypeAs(Expression.Property(instance, property), typeof(object));
            return (Func<T, object>)Expression.Lambda(convert, instance).Compile();
        }


    }
}
