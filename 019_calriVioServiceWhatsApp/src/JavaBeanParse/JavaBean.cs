using System.Collections.Generic;

namespace calriVio.Service.WhatsApp.JavaBeanParse
{
    /// <summary>
    /// A value read from a Java serialization stream. data is a byte[] for a byte array, a
    /// string for a string, a List&lt;string&gt; for a list or array of strings, a boxed number or
    /// char or bool for a primitive, and for any other object the dictionary of its fields (name
    /// -> value, each a JavaBean's data).
    /// </summary>
    public class JavaBean
    {
        public string className;

        public object data;
    }
}
