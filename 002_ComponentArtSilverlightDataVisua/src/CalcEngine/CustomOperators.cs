using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows;
using System.Windows.Browser;

namespace ComponentArt.Silverlight.DataVisualization.CalcEngine
{
    /// <summary>
    /// Collection operators callable from scripts. Each takes the evaluator, the source collection
    /// and the script argument node, and brackets its evaluation in EnterNewScope/ExitScope so that
    /// setting Context.Self per element stays inside that scope. If an evaluation throws, ExitScope
    /// is not reached.
    /// </summary>
    public static class CustomOperators
    {
        /// <summary>
        /// Cache of run-time generated types, keyed by a signature built from property names and
        /// property value type names. A repeated shape reuses the type instead of
        /// emitting a new dynamic assembly. Static and unsynchronized, so it is shared across all
        /// callers.
        /// </summary>
        private static Dictionary<string, Type> generatedTypes = new Dictionary<string, Type>();

        /// <summary>
        /// Equality used by Distinct, Except, Intersect, Union and SequenceEqual. When the first
        /// value is IComparable, CompareTo decides equality, so values that compare as 0 match.
        /// </summary>
        public class GenericComparer : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object first, object second)
            {
                // If the first object can compare itself to the second object, 
                // the first result is the result of that comparison
                if (first != null && first is IComparable)
                    return ((IComparable)first).CompareTo(second) == 0;

                // If both arguments are references to the same object, they match
                if (object.ReferenceEquals(first, second))
                    return true;

                // If either argument is null, they do not match
                if (object.ReferenceEquals(first, null) || object.ReferenceEquals(second, null))
                    return false;

                // lastly compare the objects for equality
                if (object.Equals(first, second))
                    return true;

                // Reference comparison of two object operands; reached only after object.Equals
                // has returned false.
                return (first == second);
            }

            /// <summary>
            /// Both branches return the object's own GetHashCode. Hashing sets only find values
            /// that CompareTo treats as equal when their hashes also agree. For example, boxed 1
            /// (int) and 1.0 (double) can land in different buckets and stay distinct.
            /// </summary>
            int IEqualityComparer<object>.GetHashCode(object obj)
            {
                if (obj != null && obj is IComparable)
                    return ((IComparable)obj).GetHashCode();
                
                // A null element reaches this call and throws NullReferenceException, so hashing
                // operators cannot take collections that contain null.
                return obj.GetHashCode();
            }
        }

        #region Standard Alternate Implementations

		/// <summary>
		/// Extracts elements from a collection that satisfy a condition.
		/// </summary>
		/// <param name="set">The collection to filter.</param>
		/// <param name="scriptObj">Condition to be satisfied.</param>
		/// <returns>A GenericArray containing the filtered elements.</returns>
		public static GenericArray Filter(ExpressionEvaluator evaluator, IEnumerable set, object scriptObj)
		{
			// Indexing the argument node assumes scriptObj is an ASNode. A non-ASNode argument
			// makes the cast yield null and the indexer throw.
			ASNode code = (scriptObj as ASNode)[0];
			evaluator.EnterNewScope(null);
			GenericArray newArray = new GenericArray();
			IEnumerator obj = set.GetEnumerator();
			while (obj.MoveNext())
			{
				evaluator.Context.Self = obj.Current;
				evaluator.Evaluate(code);
				// The condition must evaluate to a bool. Any other result throws
				// InvalidCastException from the unboxing cast.
				bool tempVar = (bool)(code.RValue);
				if (tempVar)
				{
					newArray.Add(obj.Current);
				}
			}
			evaluator.ExitScope();
			return newArray;
		}

		/// <summary>
		/// Returns a simple aggregate object calculated from the given collection.
		/// </summary>
		/// <param name="set">The collection to traverse.</param>
		/// <returns>An Aggregate object.</returns>
		public static Aggregate Aggregate(ExpressionEvaluator evaluator, IEnumerable set)
		{
			// With no selector, each element itself is converted to double.
			return Aggregate(evaluator, set, null);
		}

		/// <summary>
		/// Returns a simple aggregate object calculated from the given element of each member of the collection.
		/// </summary>
		/// <param name="set">The collection to traverse.</param>
		/// <param name="scriptObj">A field selector to use for numerical aggregation..</param>
		/// <returns>An Aggregate object.</returns>
		public static Aggregate Aggregate(ExpressionEvaluator evaluator, IEnumerable set, object scriptObj)
		{
			// The selector is optional here, unlike Filter. A null scriptObj means the elements
			// themselves are aggregated.
			ASNode code = scriptObj != null ? (scriptObj as ASNode)[0] : null;
			evaluator.EnterNewScope(null);
			Aggregate aggregate = new Aggregate();
			IEnumerator obj = set.GetEnumerator();
			while (obj.MoveNext())
			{
				double x;
				if (code!= null)
				{
					evaluator.Context.Self = obj.Current;
					evaluator.Evaluate(code);
					x = Convert.ToDouble(code.RValue);
				}
				else
				{
					x = Convert.ToDouble(obj.Current);
				}
				aggregate.Process(x);
			}
			evaluator.ExitScope();
			return aggregate;
		}

		/// <summary>
		/// Determines whether all elements of a collection satisfy a condition.
		/// </summary>
		/// <param name="set1">A collection whose elements to test.</param>
		/// <param name="scriptObj">The condition to be met.</param>
		/// <returns>True if every element of the collection meets the condition.</returns>
		public static bool All(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			// A missing condition is rejected before any scope is entered, so no ExitScope is
			// needed on this path.
			ASNode code = (scriptObj as ASNode)[0];
			if (code == null)
			{
				throw new ArgumentException("All: Expression cannot be null.");
			}
			evaluator.EnterNewScope(null);
			// An empty collection yields true, matching the usual "all of none" rule.
			bool result = true;
			IEnumerator obj = set1.GetEnumerator();
			while (obj.MoveNext())
			{
				evaluator.Context.Self = obj.Current;
				evaluator.Evaluate(code);
				bool tempVar = (bool)(code.RValue);
				if (!tempVar)
				{
					result = false;
					// Stops at the first failing element; later elements are not evaluated.
					break;
				}
			}
			evaluator.ExitScope();
			return result;
		}

		/// <summary>
		/// Determines whether any element of a collection meets a condition or the collection is not empty if no condition is given.
		/// </summary>
		/// <param name="set1">A collection whose elements to test.</param>
		/// <param name="scriptObj">The condition to meet, or null.</param>
		/// <returns>True if any element of the collection meets the condition.</returns>
		public static bool Any(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			ASNode code = (scriptObj as ASNode)[0];
			// The scope is entered before the null check, so a null set returns without calling
			// ExitScope.
			evaluator.EnterNewScope(null);
			if (set1 == null)
				return false;
			bool result = false;
            IEnumerator obj = set1.GetEnumerator();
			while (obj.MoveNext())
			{
				// Without a condition, the first element found means the collection is non-empty.
				if (code == null)
				{
					result = true;
					break;
				}
				evaluator.Context.Self = obj.Current;
				evaluator.Evaluate(code);
				bool tempVar = (bool)(code.RValue);
				if (tempVar)
				{
					result = true;
					break;
				}
			}
			evaluator.ExitScope();
			return result;
		}

		/// <summary>
		/// Concatenates two collections.
		/// </summary>
		/// <param name="set1">The first collection to concatenate.</param>
		/// <param name="scriptObj">The second collection to concatenate.</param>
		/// <returns>A new collection that contains the concatenated elements of the two input collections.</returns>
		public static IEnumerable<object> Concat(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			ASNode code = (scriptObj as ASNode)[0];
			if (code == null)
			{
				throw new ArgumentException("Concat: Concatenation argument not supplied.");
			}
			evaluator.EnterNewScope(null);
			evaluator.Evaluate(code);
			// The argument must evaluate to an IEnumerable; otherwise the cast throws.
			IEnumerable set2 = (IEnumerable)(code.RValue);
			IEnumerable<object> s1 = set1.Cast<object>();
			IEnumerable<object> s2 = set2.Cast<object>();
			// The result is lazy. Both sources are enumerated only when the caller iterates, after
			// the scope has been exited.
			var result = s1.Select(o => (object)o).Concat(s2.Select(o2 => (object)(o2)));
			evaluator.ExitScope();
			return result;
		}

		/// <summary>
		/// Determines whether a collection contains a specified element.
		/// </summary>
		/// <param name="set1">A collection whose elements to test.</param>
		/// <param name="scriptObj">The element to locate.</param>
		/// <returns>True if source contains an element that has the specified value; otherwise, false.</returns>
		public static bool ContainsElement(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			ASNode code = (scriptObj as ASNode)[0];
			if (code == null)
			{
				throw new ArgumentException("ContainsElement: Expression cannot be null.");
			}
			evaluator.EnterNewScope(null);
			bool result = false;
			IEnumerator obj = set1.GetEnumerator();
			while (obj.MoveNext())
			{
				evaluator.Context.Self = obj.Current;
				evaluator.Evaluate(code);
				// Calls Equals on each element with the value evaluated in that element's context,
				// so the expression may depend on Self. A null element throws
				// NullReferenceException.
				if (obj.Current.Equals(code.RValue))
				{
					result = true;
					break;
				}
			}
			evaluator.ExitScope();
			return result;
		}

		/// <summary>
		/// Returns a number that represents how many elements in the specified collection satisfy a condition.
		/// </summary>
		/// <param name="set1">A collection whose elements to test.</param>
		/// <param name="scriptObj">The condition to test elements for, or null.</param>
		/// <returns>The number of elements in the sequence that satisfy the condition in pred.</returns>
		public static int Count(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			// Without a condition, every element is counted. With one, only the elements whose
			// condition evaluates to true are counted.
			ASNode code = (scriptObj as ASNode)[0];
			evaluator.EnterNewScope(null);
			int count = 0;
			IEnumerator obj = set1.GetEnumerator();
            if (code != null)
            {
                while (obj.MoveNext())
                {
                    evaluator.Context.Self = obj.Current;
                    evaluator.Evaluate(code);
                    bool tempVar = (bool)(code.RValue);
                    if (tempVar)
                    {
                        count++;
                    }
                }
            }
            else
            {
                while (obj.MoveNext())
                {
                    count++;
                }
            }
			evaluator.ExitScope();
			return count;
		}

		/// <summary>
		/// Returns the elements of the specified sequence or the type parameter's default value in a singleton collection if the sequence is empty.
		/// </summary>
		/// <param name="set1">A collection whose elements to return if the collection is not empty.</param>
		/// <param name="scriptObj">The value to return if the collection is empty.</param>
		/// <returns>
        /// A collection that contains default if set1 is empty; otherwise, set1.
		/// </returns>
		public static IEnumerable<object> DefaultIfEmpty(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			ASNode code = (scriptObj as ASNode)[0];
			evaluator.EnterNewScope(null);
			IEnumerable<object> s1 = set1.Cast<object>();
			// Without a usable default, an empty set yields a single null.
			var result = s1.Select(o => (object)o).DefaultIfEmpty();
			if (code != null)
			{
				// The default value is evaluated without setting Self, so it cannot depend on an
				// element.
				evaluator.Evaluate(code);
				object val = code.RValue;
				// A default that evaluates to null keeps the plain DefaultIfEmpty result, which is
				// also a single null.
				if (val!= null)
				{
					result = s1.Select(o => (object)o).DefaultIfEmpty(val);
				}
			}
			evaluator.ExitScope();
			return result;
		}
		
		/// <summary>
		/// Returns distinct elements from a collection by using a generic comparer to compare values.
		/// </summary>
		/// <param name="set1">The collection to remove duplicate elements from.</param>
		/// <param name="scriptObj">Not used.</param>
		/// <returns>
        /// An IEnumerable that contains distinct elements from the source collection.
		/// </returns>
		public static IEnumerable<object> Distinct(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			evaluator.EnterNewScope(null);
			IEnumerable<object> s1 = set1.Cast<object>();
			// Uses GenericComparer, so a null element throws when hashed; see GetHashCode. The
			// result is lazy.
			var result = s1.Select(o => (object)o).Distinct(new GenericComparer());
			evaluator.ExitScope();
			return result;
		}

		/// <summary>
		/// Returns the element at a specified index in a collection.
		/// </summary>
		/// <param name="set1">A collection to return an element from.</param>
		/// <param name="scriptObj">The zero-based index of the element to retrieve.</param>
		/// <returns>
        /// The element at the specified position in the source collection.
		/// </returns>
		public static object ElementAt(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			ASNode code = (scriptObj as ASNode)[0];
			if (code == null)
			{
				throw new ArgumentException("ElementAt: Invalid element index.");
			}
			evaluator.EnterNewScope(null);
			evaluator.Evaluate(code);
			// The index goes through a string round trip. A fractional value such as 2.5 prints
			// with a decimal point and int.Parse throws FormatException. An index that is negative
			// or too large makes ElementAt throw.
			int index = int.Parse(code.RValue.ToString());
			IEnumerable<object> s = set1.Cast<object>();
			object result = s.Select(obj => (object)obj).ElementAt(index);
			evaluator.ExitScope();
			return result;
		}
		
		/// <summary>
		/// Returns the element at a specified index in a collection or a default value if the index is out of range.	
		/// </summary>
		/// <param name="set1">A collection to return an element from.</param>
		/// <param name="scriptObj">The zero-based index of the element to retrieve</param>
		/// <returns>
		/// default if the index is outside the bounds of the source collection; otherwise, the element at the
		/// specified position in the source collection.
		/// </returns>
		public static object ElementAtOrDefault(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			ASNode code = (scriptObj as ASNode)[0];
			if (code == null)
			{
				throw new ArgumentException("ElementAtOrDefault: Invalid element index.");
			}
			evaluator.EnterNewScope(null);
			evaluator.Evaluate(code);
			// The same string parsing as ElementAt. Only a parsable integer reaches
			// ElementAtOrDefault, which then returns null when the index is out of range.
			int index = int.Parse(code.RValue.ToString());
			IEnumerable<object> s = set1.Cast<object>();
			object result = s.Select(obj => (object)obj).ElementAtOrDefault(index);
			evaluator.ExitScope();
			return result;
		}

		/// <summary>
		/// Produces the set difference of two collections.
		/// </summary>
		/// <param name="set1">A collection whose elements that are not also in set 2 will be returned.</param>
		/// <param name="scriptObj">The second collection whilch the elements of set1 will be compared against.</param>
		/// <returns>A collection that contains the set difference of the elements of two collections.</returns>
		public static IEnumerable<object> Except(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			ASNode code = (scriptObj as ASNode)[0];
			if (code == null)
			{
				throw new ArgumentException("Except: Except argument not supplied.");
			}
			evaluator.EnterNewScope(null);
			evaluator.Evaluate(code);
			IEnumerable set2 = (IEnumerable)(code.RValue);
			IEnumerable<object> s1 = set1.Cast<object>();
			IEnumerable<object> s2 = set2.Cast<object>();
			// Distinct elements of set1 that do not match any element of set2 under
			// GenericComparer. Evaluated lazily.
			var result = s1.Select(obj => (object)obj).Except(s2.Select(obj2 => (object)obj2), new GenericComparer());
			evaluator.ExitScope();
			return result;
		}

		/// <summary>
		/// Produces the set intersection of two collections.
		/// </summary>
		/// <param name="set1">The first collection for which to produce the set intersection.</param>
		/// <param name="scriptObj">The second collection for which the elements to intersect with the first collection.</param>
		/// <returns>A collection that contains the elements that form the set intersection of two collections.</returns>
		public static IEnumerable<object> Intersect(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			ASNode code = (scriptObj as ASNode)[0];
			if (code == null)
			{
				throw new ArgumentException("Intersect: Intersect argument not supplied.");
			}
			evaluator.EnterNewScope(null);
			evaluator.Evaluate(code);
			IEnumerable set2 = (IEnumerable)(code.RValue);
			IEnumerable<object> s1 = set1.Cast<object>();
			IEnumerable<object> s2 = set2.Cast<object>();
			// Distinct elements of set1 that also occur in set2 under GenericComparer. Evaluated
			// lazily.
			var result = s1.Select(obj => (object)obj).Intersect(s2.Select(obj2 => (object)obj2), new GenericComparer());
			evaluator.ExitScope();
			return result;
		}

		/// <summary>
		/// Returns the first element of a collection or the first element that satisfies a specified condition.
		/// </summary>
		/// <param name="set1">A collection to select element from.</param>
		/// <param name="scriptObj">A function to test each element for a condition or null.</param>
		/// <returns>First element in the collection, or the first element that satisfies a specified condition.</returns>
		public static object First(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			ASNode code = (scriptObj as ASNode)[0];
			evaluator.EnterNewScope(null);
			// Stays null when nothing matches or the set is empty, so no exception is thrown in
			// either case. A null result is ambiguous with a null element.
			object firstEle = null;
			IEnumerator obj = set1.GetEnumerator();
			if (code != null)
			{
				while (obj.MoveNext())
				{
					evaluator.Context.Self = obj.Current;
					evaluator.Evaluate(code);
					bool tempVar = (bool)(code.RValue);
					if (tempVar)
					{
						firstEle = obj.Current;
						break;
					}
				}
			}
			else if (obj.MoveNext())
			{
				firstEle = obj.Current;
			}
			evaluator.ExitScope();
			return firstEle;
		}

		/// <summary>
		/// Returns the last element of a collection or the last element that satisfies a specified condition.
		/// </summary>
		/// <param name="set1">A collection to select last element from.</param>
		/// <param name="scriptObj">A function to test each element for a condition or null.</param>
		/// <returns>The last element in the collection. or the last element that satisfies a specified condition.</returns>
		public static object Last(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			ASNode code = (scriptObj as ASNode)[0];
			evaluator.EnterNewScope(null);
			object lastEle = null;
			if (code != null)
			{
				// Scans the whole collection, keeping the latest match. Returns null when nothing
				// matches.
				IEnumerator obj = set1.GetEnumerator();
				while (obj.MoveNext())
				{
					evaluator.Context.Self = obj.Current;
					evaluator.Evaluate(code);
					bool tempVar = (bool)(code.RValue);
					if (tempVar)
					{
						lastEle = obj.Current;
					}
				}
			}
			else
			{
				IEnumerable<object> s = set1.Cast<object>();
				// Without a condition, LINQ Last throws InvalidOperationException on an empty
				// collection, unlike the conditional branch.
				var last = s.Select(o => (object)o).Last();
				lastEle = last;
			}
			evaluator.ExitScope();
			return lastEle;
		}

		/// <summary>
		/// Inverts the order of the elements in a collection.
		/// </summary>
		/// <param name="set1">A collection of values to reverse.</param>
		/// <returns>A collection whose elements correspond to those of the input collection in reverse order.</returns>
		public static IEnumerable<object> Reverse(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			evaluator.EnterNewScope(null);
			IEnumerable<object> s = set1.Cast<object>();
			var result = s.Select(obj => (object)obj).Reverse();
			evaluator.ExitScope();
			return result;
		}

		/// <summary>
		/// Determines whether two collections are equal.
		/// </summary>
		/// <param name="set1">A collection to compare to scriptObj.</param>
		/// <param name="scriptObj">A collection to compare to set1.</param>
		/// <returns>True if the two source sequences are of equal length and their corresponding elements are equal; otherwise, false.</returns>
		public static bool SequenceEqual(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			ASNode code = (scriptObj as ASNode)[0];
			if (code == null)
			{
				throw new ArgumentException("SequenceEqual: Comparison target argument not supplied.");
			}
			evaluator.EnterNewScope(null);
			evaluator.Evaluate(code);
			IEnumerable set2 = (IEnumerable)(code.RValue);
			IEnumerable<object> s1 = set1.Cast<object>();
			IEnumerable<object> s2 = set2.Cast<object>();
			// Pairwise comparison through GenericComparer. The lengths must also agree.
			bool result = s1.Select(obj => (object)obj).SequenceEqual(s2.Select(obj2 => (object)obj2), new GenericComparer());
			evaluator.ExitScope();
			return result;
		}

		/// <summary>
		/// Returns the only element of a collection or the only element that satisfies a specified condition.
		/// </summary>
		/// <param name="set1">A collection to look in.</param>
		/// <param name="scriptObj">A function to test an element for a condition.</param>
		/// <returns>The only element of a collection or the only element that satisfies a specified condition.</returns>
		public static object Single(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			ASNode code = (scriptObj as ASNode)[0];
			evaluator.EnterNewScope(null);
			object singleEle = null;
			bool atMostOne = false;
			if (code != null)
			{
				IEnumerator obj = set1.GetEnumerator();
				while (obj.MoveNext())
				{
					evaluator.Context.Self = obj.Current;
					evaluator.Evaluate(code);
					bool tempVar = (bool)(code.RValue);
					if (tempVar)
					{
						// A second match throws immediately, before the remaining elements are
						// evaluated.
						if (atMostOne)
						{
							throw new ArgumentException("Single: More than 1 element matching specified condition.");
						}
						atMostOne = true;
						singleEle = obj.Current;
					}
				}
				if (!atMostOne)
				{
					throw new ArgumentException("Single: No elements matching specified condition.");
				}
			}
			else
			{
				IEnumerable<object> s = set1.Cast<object>();
				// LINQ Single throws when the collection does not have exactly one element.
				var single = s.Select(o => (object)o).Single();
				singleEle = single;
			}
			evaluator.ExitScope();
			return singleEle;
		}

		/// <summary>
		/// Bypasses a specified number of elements in a collection and then returns the remaining elements.
		/// </summary>
		/// <param name="set1">A collection to return elements from.</param>
		/// <param name="scriptObj">The number of elements to skip before returning the remaining elements.</param>
		/// <returns>A collection that contains the elements that occur after the specified index in the input collection.</returns>
		public static IEnumerable<object> Skip(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			ASNode code = (scriptObj as ASNode)[0];
			if (code == null)
			{
				throw new ArgumentException("Skip: Invalid skip count.");
			}
			evaluator.EnterNewScope(null);
			evaluator.Evaluate(code);
			IEnumerable<object> s1 = set1.Cast<object>();
			// A non-integer text throws FormatException. LINQ Skip treats a negative count as 0.
			int count = int.Parse(code.RValue.ToString());
			var result = s1.Select(obj => (object)obj).Skip(count);
			evaluator.ExitScope();
			return result;
		}

		/// <summary>
		/// Bypasses the elements of a collection as long as a specified condition is true and
		/// then returns the remaining elements.
		/// </summary>
		/// <param name="set1">A collection to return elements from.</param>
		/// <param name="scriptObj">A function to test each element for a condition.</param>
		/// <returns>
		/// A collection that contains the elements from the input collection starting at the
		/// first element that does not pass the test.
		/// </returns>
		public static GenericArray SkipWhile(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			// The condition is tested only until it first fails; that element and every one after
			// it are returned.
			ASNode code = (scriptObj as ASNode)[0];
			if (code == null)
			{
				throw new ArgumentException("SkipWhile: Condition argument cannot be null.");
			}
			evaluator.EnterNewScope(null);
			GenericArray newArray = new GenericArray();
			IEnumerator obj = set1.GetEnumerator();
			bool skipping = true;
			while (obj.MoveNext())
			{
				if (skipping)
				{
					evaluator.Context.Self = obj.Current;
					evaluator.Evaluate(code);
					skipping = (bool)(code.RValue);
				}
				if (!skipping)
				{
					newArray.Add(obj.Current);
				}
			}
			evaluator.ExitScope();
			return newArray;
		}

		/// <summary>
		/// Returns a specified number of contiguous elements from the start of a collection.
		/// </summary>
		/// <param name="set1">A collection to return elements from.</param>
		/// <param name="scriptObj">The number of elements to return.</param>
		/// <returns>A collection that contains the specified number of elements.</returns>
		public static IEnumerable<object> Take(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			ASNode code = (scriptObj as ASNode)[0];
			if (code == null)
			{
				throw new ArgumentException("Take: Invalid take index.");
			}
			evaluator.EnterNewScope(null);
			evaluator.Evaluate(code);
			IEnumerable<object> s1 = set1.Cast<object>();
			// A non-integer text throws FormatException. A count of 0 or below yields an empty
			// result.
			int count = int.Parse(code.RValue.ToString());
			var result = s1.Select(obj => (object)obj).Take(count);
			evaluator.ExitScope();
			return result;
		}

		/// <summary>
		/// Produces the union of two collections.
		/// </summary>
		/// <param name="set1">A collection to produce the union of.</param>
		/// <param name="scriptObj">A collection to produce the union of with set1.</param>
		/// <returns>A collection that contains the elements from both input sequences, excluding duplicates.</returns>
		public static IEnumerable<object> Union(ExpressionEvaluator evaluator, IEnumerable set1, object scriptObj)
		{
			ASNode code = (scriptObj as ASNode)[0];
			if (code == null)
			{
				throw new ArgumentException("Union: Target series argument not supplied.");
			}
			evaluator.EnterNewScope(null);
			evaluator.Evaluate(code);
			IEnumerable set2 = (IEnumerable)(code.RValue);
			IEnumerable<object> s1 = set1.Cast<object>();
			IEnumerable<object> s2 = set2.Cast<object>();
			// Elements of set1 then set2, each appearing once under GenericComparer. Evaluated
			// lazily.
			var result = s1.Select(obj => (object)obj).Union(s2.Select(obj2 => (object)obj2), new GenericComparer());
			evaluator.ExitScope();
			return result;
		}
		
		/// <summary>
		/// Custom group by extension that also computes aggregate functions.
		/// </summary>
		/// <param name="set">The collection of items to be grouped.</param>
		/// <param name="groupingScript">The group by script.</param>
		/// <param name="computingScript">The computing script.</param>
		/// <returns>The grouped/computed data.</returns>
		public static Collection<object> GroupCompute(ExpressionEvaluator evaluator, IEnumerable set, object groupingScript, object computingScript)
		{
			// The grouping script holds names or name=expression entries. The computing script
			// holds agg(field) or name=agg(field) entries.
			ASNode groupScript = groupingScript as ASNode;
			ASNode compScript = computingScript as ASNode;

			Collection<object> result = new Collection<object>();

			// get group by expression names
			Collection<string> groupByNames = new Collection<string>();
			Collection<ASNode> groupByCodes = new Collection<ASNode>();
			PopulateNameAndCodeLists(groupScript, groupByNames, groupByCodes);
			int groupCount = groupByNames.Count;
			
			// get compute expression names
			Collection<string> computingNames = new Collection<string>();
			Collection<string> aggTypes = new Collection<string>();
			Collection<ASNode> computingCodes = new Collection<ASNode>();
			PopulateNameAndCodeLists(compScript, computingNames, aggTypes, computingCodes);
			int computingCount = computingNames.Count;

			// Reused for every row. ProcessGroupingItem clones the keys when it stores a new
			// group, so overwriting this array in later rows is harmless.
			object[] groupByValues = new object[groupCount];
			object[] computingValues = new object[computingCount];
			
			int i;
			Collection<object> allDistinctKeys = new Collection<object>();
			Collection<object> allAggregates = new Collection<object>();

			evaluator.EnterNewScope(null);
			IEnumerator enumerator = set.GetEnumerator();
			while (enumerator.MoveNext())
			{
				evaluator.Context.Self = enumerator.Current;
				for (i = 0; i < groupCount; i++)
				{
					// Key and computed values are evaluated with Self set to the current row.
					groupByValues[i] = evaluator.Value(groupByCodes[i]);
				}
				for (i = 0; i < computingCount; i++)
				{
					computingValues[i] = evaluator.Value(computingCodes[i]);
				}
				ProcessGroupingItem(groupByValues, computingValues, allDistinctKeys, allAggregates);
			}
			evaluator.ExitScope();
			// Each key property takes the type shared by that key's non-null values across all
			// groups, or object when they are all null, their types differ or there are no groups.
			Type t = GetGrouppingType(groupByNames, GetKeySamples(allDistinctKeys, groupCount), computingNames);
			PropertyInfo[] pis = t.GetProperties();
			ConstructorInfo ci = t.GetConstructor(new Type[0]);

			// Shared across groups. CreateResultItem copies each value into properties, so reuse
			// does not leak between groups.
			double[] resultValues = new double[computingCount];

			for (int j = 0; j < allAggregates.Count; j++)
			{
				object[] aggregateArray = allAggregates[j] as object[];
				int k;
				Aggregate curAggregate;
				for (k = 0; k < computingCount; k++)
				{
					curAggregate = aggregateArray[k] as Aggregate;
					// The aggregate name is matched case-insensitively. An unknown name throws
					// only after all rows have been processed.
					if (aggTypes[k].ToLower() == "sum")
					{
						resultValues[k] = curAggregate.Sum;
					}
					else if (aggTypes[k].ToLower() == "avg")
					{
						resultValues[k] = curAggregate.Avg;
					}
					else if (aggTypes[k].ToLower() == "min")
					{
						resultValues[k] = curAggregate.Min;
					}
					else if (aggTypes[k].ToLower() == "max")
					{
						resultValues[k] = curAggregate.Max;
					}
					else if (aggTypes[k].ToLower() == "count")
					{
						resultValues[k] = curAggregate.Count;
					}
					else if (aggTypes[k].ToLower() == "stddev")
					{
						resultValues[k] = curAggregate.StdDev;
					}
					else if (aggTypes[k].ToLower() == "variance")
					{
						resultValues[k] = curAggregate.Variance;
					}
					else
					{
						throw new Exception("Group()Compute operator: Invalid aggregation operator '" + aggTypes[k] + "'.");
					}
				}
				// Groups appear in the order their key combination first occurred in the set.
				object item = CreateResultItem(allDistinctKeys[j] as object[], resultValues, pis, ci);
				result.Add(item);
			}
			return result;
		}
		
		/// <summary>
		/// Property order must be keys first and then computed values, in declaration order. The
		/// code relies on GetProperties returning them in the order they were defined.
		/// </summary>
		private static object CreateResultItem(object[] keys, double[] values, PropertyInfo[] propertyInfos, ConstructorInfo constructor)
		{
			object item = constructor.Invoke(null);
			for (int i = 0; i < keys.Length; i++)
			{
				propertyInfos[i].SetValue(item, keys[i], null);
			}
			for (int i = 0; i < values.Length; i++)
			{
				propertyInfos[keys.Length + i].SetValue(item, values[i], null);
			}
			return item;
		}

		/// <summary>
		/// Returns one sample value per key whose runtime type fits every group's key value.
		/// </summary>
		private static object[] GetKeySamples(Collection<object> allDistinctKeys, int count)
		{
			object[] samples = new object[count];
			foreach (object keysObject in allDistinctKeys)
			{
				object[] keys = keysObject as object[];
				for (int i = 0; i < count; i++)
				{
					if (keys[i] == null)
					{
						continue;
					}
					if (samples[i] == null)
					{
						samples[i] = keys[i];
					}
					else if (samples[i].GetType() != keys[i].GetType())
					{
						samples[i] = new object();
					}
				}
			}
			for (int i = 0; i < count; i++)
			{
				if (samples[i] == null)
				{
					samples[i] = new object();
				}
			}
			return samples;
		}

		/// <summary>
		/// Derive a generated type from the given parameters.
		/// </summary>
		/// <param name="groupingNames">The names of the properties of the new type that hold the key values.</param>
		/// <param name="keyValues">The support type for the key values.</param>
		/// <param name="computingNames">The names of the properties of the new type that will contain the result of the computation.</param>
		/// <returns>Return the generated type.</returns>
		private static Type GetGrouppingType(Collection<string> groupingNames, object[] keyValues, Collection<string> computingNames)
		{
			// The signature combines each key's runtime type name with its property name, then the
			// computed names. Example: keys ("A", 3) named Region and Year with compute Total give
			// "_String_Region_Int32_Year_Total".
			string typeSigniture = "";
			int i;
			for (i = 0; i < keyValues.Length; i++)
			{
				typeSigniture = typeSigniture + "_" + keyValues[i].GetType().Name + "_" + groupingNames[i];
			}
			for (i = 0; i < computingNames.Count; i++)
			{
				typeSigniture = typeSigniture + "_" + computingNames[i];
			}
			Type generatedType;
			if (generatedTypes.TryGetValue("Generated_" + typeSigniture, out generatedType))
			{
				return generatedType;
			}
			// Every new type is named with the fixed suffix "_groupped". Each one gets its own
			// dynamic assembly, so repeated names do not clash.
			TypeBuilder tb = GetTypeBuilder("_groupped");
	
			for (i = 0; i < keyValues.Length; i++)
			{
				CreateProperty(tb, groupingNames[i], keyValues[i].GetType());
			}
			for (i = 0; i < computingNames.Count; i++)
			{
				CreateProperty(tb, computingNames[i], typeof(double));
			}
			generatedType = tb.CreateType();
			generatedTypes.Add("Generated_" + typeSigniture, generatedType);
			return generatedType;
		}

		/// <summary>
		/// Create a simple type builder.
		/// </summary>
		/// <param name="typeSigniture">The suffix of the dynamically defined assembly and type names.</param>
		/// <returns>The constructed type builder.</returns>
		private static TypeBuilder GetTypeBuilder(string typeSigniture)
		{
			AssemblyName assemblyName = new AssemblyName("GeneratedAssembly" + typeSigniture);

			// Run-only dynamic assembly. It is never saved, and Silverlight cannot unload it, so
			// every distinct signature costs one assembly for the lifetime of the process.
			AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
			ModuleBuilder mb = ab.DefineDynamicModule("TempDataModule");
			TypeBuilder tb =
				mb.DefineType(
				"TempDataObjectType" + typeSigniture,
				TypeAttributes.AnsiClass | TypeAttributes.AutoClass | TypeAttributes.Class | TypeAttributes.BeforeFieldInit | TypeAttributes.AutoLayout | TypeAttributes.Public,
				typeof(Object));

			return tb;
		}

		/// <summary>
		/// Define a public read/write property backed by a private field.
		/// </summary>
		/// <param name="tb">The type builder to add the property to.</param>
		/// <param name="propertyName">The name of the property.</param>
		/// <param name="propertyType">The type of the property.</param>
		private static void CreateProperty(TypeBuilder tb, string propertyName, Type propertyType)
		{
			// The backing field is named with an underscore prefix. Two properties with the same
			// name would collide on both the field and the property.
			FieldBuilder fieldBuilder = tb.DefineField("_" + propertyName, propertyType, FieldAttributes.Private);

			// No default value is set, so HasDefault has no effect beyond the attribute itself.
			PropertyBuilder propertyBuilder = tb.DefineProperty(propertyName, PropertyAttributes.HasDefault, propertyType, null);


			// First, we'll define the behavior of the "get" accessor as a MethodBuilder
			MethodBuilder getPropMthdBldr =
				tb.DefineMethod("get_" + propertyName, MethodAttributes.Public | MethodAttributes.SpecialName
				| MethodAttributes.HideBySig,
				propertyType, Type.EmptyTypes);

			ILGenerator getIL = getPropMthdBldr.GetILGenerator();

			// The getter loads this and returns the field.
			getIL.Emit(OpCodes.Ldarg_0);
			getIL.Emit(OpCodes.Ldfld, fieldBuilder);
			getIL.Emit(OpCodes.Ret);

			// Now, we'll define the behavior of the "set" accessor as a MethodBuilder
			MethodBuilder setPropMthdBldr =
				tb.DefineMethod("set_" + propertyName,
				  MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig,
				  null, new Type[] { propertyType });

			ILGenerator setIL = setPropMthdBldr.GetILGenerator();
			// The setter stores argument 1 into the field on this.
			setIL.Emit(OpCodes.Ldarg_0);
			setIL.Emit(OpCodes.Ldarg_1);
			setIL.Emit(OpCodes.Stfld, fieldBuilder);
			setIL.Emit(OpCodes.Ret);

			// Last, we must map the two methods created above to our PropertyBuilder to 
			// their corresponding behaviors, "get" and "set" respectively. 
			propertyBuilder.SetGetMethod(getPropMthdBldr);
			propertyBuilder.SetSetMethod(setPropMthdBldr);
		}
		
		/// <summary>
		/// Adds the given values to the aggregates of the group matching the given keys.
		/// </summary>
		/// <param name="keys">The grouping key values of the item.</param>
		/// <param name="values">The computed values of the item.</param>
		/// <param name="allDistinctKeys">The distinct key sets found so far.</param>
		/// <param name="allAggregates">The aggregates for each distinct key set.</param>
		private static void ProcessGroupingItem(object[] keys, object[] values, Collection<object> allDistinctKeys, Collection<object> allAggregates)
		{
			// look for an existing group with the same keys
			Aggregate[] aggregates = null;

			// A linear search over the groups found so far, so the whole grouping is quadratic in
			// the number of distinct key combinations.
			for (int i = 0; i < allDistinctKeys.Count; i++)
			{
				object[] curKeys = allDistinctKeys[i] as object[];
				bool found = true;
				for (int j = 0; j < keys.Length; j++)
				{
					// object.Equals compares by value for boxed primitives but is type-sensitive.
					// Boxed 1 (int) and 1.0 (double) form separate groups. Two null keys do match.
					if (!object.Equals(keys[j], curKeys[j]))
					{
						found = false;
						break;
					}
				}
				if (found)
				{
					aggregates = allAggregates[i] as Aggregate[];
					break;
				}
			}
			
			if (aggregates == null)
			{
				// Clones the keys because the caller reuses its keys array for every row.
				object[] myKeys = keys.Clone() as object[];
				allDistinctKeys.Add(myKeys);
				aggregates = new Aggregate[values.Length];
				for (int i = 0; i < values.Length; i++)
				{
					aggregates[i] = new Aggregate();
				}
				allAggregates.Add(aggregates);
			}
			for (int i = 0; i < values.Length; i++)
			{
				// Each computed value must convert to double; null counts as 0.
				aggregates[i].Process(Convert.ToDouble(values[i]));
			}
		}

		/// <summary>
		/// Accepts a bare name, which is used both as the property name and as the expression, or
		/// name=expression. A single node that is not an expression list is treated as a
		/// one-element list.
		/// </summary>
		private static void PopulateNameAndCodeLists(ASNode code, Collection<string> names, Collection<ASNode> codes)
		{
			Collection<ASNode> codesArray = new Collection<ASNode>();
			if (code.OpKind == OpKind.ExpressionList)
			{
				codesArray = code.Children;
			}
			else
			{
				codesArray.Add(code);
			}
			for (int i = 0; i < codesArray.Count; i++)
			{
				if (codesArray[i].OpKind == OpKind.Name)
				{
					// For a bare name, the node itself is the expression, so it is evaluated as a
					// field of Self.
					names.Add((codesArray[i] as ASNodeName).Name);
					codes.Add(codesArray[i]);
				}
				else if (codesArray[i].OpKind == OpKind.Assign)
				{
					ASNodeName lhs = codesArray[i][0] as ASNodeName;
					if (lhs == null)
					{
						throw new Exception("Group()Compute operator: argument must be a name or in 'name=expression' form.");
					}
					names.Add(lhs.Name);
					codes.Add(codesArray[i][1]);
				}
				else
				{
					throw new Exception("Group()Compute operator: argument must be a name or in 'name=expression' form.");
				}
			}
			
		}

		/// <summary>
		/// Each entry is agg(field) or name=agg(field). Without an explicit name, the field node
		/// supplies the property name.
		/// </summary>
		private static void PopulateNameAndCodeLists(ASNode code, Collection<string> names, Collection<string> aggregateType, Collection<ASNode> codes)
		{
			Collection<ASNode> codesArray = new Collection<ASNode>();
			if (code.OpKind == OpKind.ExpressionList)
			{
				codesArray = code.Children;
			}
			else
			{
				codesArray.Add(code);
			}
			for (int i = 0; i < codesArray.Count; i++)
			{
				ASNode lhs = null;
				ASNode assignment, fieldNameHolder, func;

				ASNode codeLocal = codesArray[i];
				if (codeLocal.OpKind == OpKind.Assign)
				{
					lhs = codeLocal[0];
					func = codeLocal[1];
				}
				else if (codeLocal.OpKind == OpKind.Function)
				{
					func = codeLocal;
				}
				else
				{
					throw new Exception("Operator Group() Compute(): invalid argument " + (i + 1) + " in the 'Compute' part.");
				}
				// Child 0 of the function node is its name. The first argument is reached through
				// func[1][0][0], and that node is what gets evaluated per row.
				assignment = func[0];
				fieldNameHolder = func[1][0][0];

				if (lhs == null)
				{
					lhs = fieldNameHolder;
				}
				if (lhs is ASNodeName)
				{
					names.Add((lhs as ASNodeName).Name);
				}
				else
				{
					throw new Exception("Operator Group() Compute(): invalid argument " + (i + 1) + " in the 'Compute' part.");
				}
				if (assignment is ASNodeName)
				{
					aggregateType.Add((assignment as ASNodeName).Name);
				}
				else
				{
					throw new Exception("Operator Group() Compute(): invalid argument " + (i + 1) + " in the 'Compute' part.");
				}
				// Only the aggregated argument is stored. The aggregate name goes separately into
				// aggregateType, keeping the three lists index-aligned.
				codes.Add(fieldNameHolder);
			}
		}

		/// <summary>
		/// Projects each item of the collection into an object of a generated type holding the computed values.
		/// </summary>
		/// <param name="set">The collection of items to project.</param>
		/// <param name="computingScript">The computing script.</param>
		/// <returns>The projected data.</returns>
		public static Collection<object> Select(ExpressionEvaluator evaluator, IEnumerable set, object computingScript)
		{
			ASNode compScript = computingScript as ASNode;
			
			Collection<object> result = new Collection<object>();
			
			// get compute expression names
			Collection<string> computingNames = new Collection<string>();
			Collection<ASNode> computingCodes = new Collection<ASNode>();
			PopulateNameAndCodeLists(compScript, computingNames, computingCodes);
			int computingCount = computingNames.Count;

			evaluator.EnterNewScope(null);
			IEnumerator enumerator = set.GetEnumerator();
			
			while (enumerator.MoveNext())
			{
				// A fresh array is allocated per row because the arrays are stored in result until
				// they are converted into objects.
				object[] computingValues = new object[computingCount];
				evaluator.Context.Self = enumerator.Current;
				for (int i = 0; i < computingCount; i++)
				{
					computingValues[i] = evaluator.Value(computingCodes[i]);
				}
				result.Add(computingValues);
			}
			
			evaluator.ExitScope();

			// Types come from the first non-null value of each field across all rows.
			Type t = GetGrouppingType(computingNames, result);
			PropertyInfo[] pis = new PropertyInfo[computingCount];
			for (int i = 0; i < computingCount; i++)
			{
				pis[i] = t.GetProperty(computingNames[i]);
			}
			ConstructorInfo ci = t.GetConstructor(new Type[0]);
			for (int j = 0; j < result.Count; j++)
			{
				object[] computedArray = result[j] as object[];
				object item = ci.Invoke(new object[0]);
				for (int k = 0; k < computedArray.Length; k++)
				{
					pis[k].SetValue(item, computedArray[k], null);
				}
				// Replaces each raw value array in place with the generated object, so result
				// holds typed objects on return.
				result[j] = item;
			}
			return result;
		}

		/// <summary>
		/// Derive a generated type from the given field names, taking each property type from the first non-null value.
		/// </summary>
		/// <param name="fieldNames">The names of the properties of the new type.</param>
		/// <param name="result">The computed value arrays used to determine the property types.</param>
		/// <returns>Return the generated type.</returns>
		private static Type GetGrouppingType(Collection<string> fieldNames, Collection<object> result)
		{
			// The cache key holds the field names and the type chosen for each field.
			string typeSigniture = "Generated_";
			int i;
		
			// A field that is null in every row, or any field of an empty set, is typed as object.
			Type[] fieldTypes = new Type[fieldNames.Count];
			int fieldsLeftToAssign = fieldNames.Count;
			foreach (object itemObject in result)
			{
				object[] item = itemObject as object[];
				for (i = 0; i < fieldNames.Count; i++)
				{
					if (fieldTypes[i] == null && item[i] != null)
					{
						fieldTypes[i] = item[i].GetType();
						fieldsLeftToAssign--;
					}
					// This break leaves only the inner loop. Rows keep being scanned after every
					// type is known, but nothing further changes.
					if (fieldsLeftToAssign == 0)
					{
						break;
					}
				}
			}

			for (i = 0; i < fieldNames.Count; i++)
			{
				if (fieldTypes[i] == null)
				{
					fieldTypes[i] = typeof(object);
				}
				typeSigniture = typeSigniture + "_" + fieldTypes[i].Name + "_" + fieldNames[i];
			}

			Type generatedType;
			if (generatedTypes.TryGetValue(typeSigniture, out generatedType))
			{
				return generatedType;
			}

			TypeBuilder tb = GetTypeBuilder(typeSigniture);

			for (i = 0; i < fieldNames.Count; i++)
			{
				CreateProperty(tb, fieldNames[i], fieldTypes[i]);
			}
			generatedType = tb.CreateType();
			generatedTypes.Add(typeSigniture, generatedType);
			return generatedType;
		}
		
		/// <summary>
		/// Returns all the values of the given item migrated.
		/// </summary>
		/// <param name="set">The collection to migrate.</param>
		/// <param name="expression">The inner field name.</param>
		/// <returns>A collection of object containing the new values.</returns>
		public static Collection<object> ValuesOf(ExpressionEvaluator evaluator, IEnumerable set, object expression)
		{
			// Uses the first child of the argument node as the per-element expression.
			ASNode expr = (expression as ASNode).Children[0];
			Collection<object> items = new Collection<object>();
			evaluator.EnterNewScope(null);
			IEnumerator enumerator = set.GetEnumerator();
			
			while (enumerator.MoveNext())
			{
				evaluator.Context.Self = enumerator.Current;
	
				// Null results are kept, so the output has one entry per input element, in order.
				object val = evaluator.Value(expr);
				items.Add(val);
			}
			evaluator.ExitScope();
			return items;
		}
		#endregion
	
	}
}
