using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.CalcEngine
{
    /// <summary>
    /// An array without a specific type (all types are object).
    /// </summary>
    public class GenericArray : Collection<object>
    {
        /// <summary>
        /// Out-of-range reads return null instead of throwing.
        /// </summary>
        public new object this[int index] {
            get {
                if(index < 0 || index >= Count) {
                    return null;
                } else {
                    return base[index];
                }
            }
            set {
                // A negative index is ignored on write.
                if(index < 0) {
                    return;
                }
                // Writing past the end pads with nulls, so setting index 5 on an empty array gives
                // Count 6.
                while(Count <= index) {
                    Add(null);
                }
                base[index] = value;
            }
        }

        public override string ToString() {
            return ToString(100);
        }

        /// <summary>
        /// Same as ToString but cuts off the string if it reaches max length.
        /// </summary>
        /// <param name="maxLength">Maximum length of the output string</param>
        /// <returns>the output string</returns>
        public string ToString(int maxLength) {
            string str = "{" + typeof(GenericArray).Name + "[" + this.Count + "] = ";
            for(int i = 0; i < Count; i++) {
                if(i>0) {
                    str += ",";
                }
                str += this[i] == null ? "null" : this[i].ToString();
                // Once the text passes maxLength it stops with ",..." unless the last element is
                // already written, so the result can exceed maxLength.
                if(str.Length > maxLength && i < Count - 1) {
                    str += ",...";
                    break;
                }
            }
            return str + "}";
        }
    }
}
