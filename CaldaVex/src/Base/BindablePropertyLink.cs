/*
 * Attribute whose constructor copies the given property names, in order, into a public list field.
 */
using System.Collections.Generic;
using System.Linq;

namespace CaldaVex.Base
{
    public class BindablePropertyLink : System.Attribute
    {
        public List<string> ListDependentPropertyNames = new List<string>();

        public BindablePropertyLink(params string[] arrayDependentProperties)
        {
            ListDependentPropertyNames = arrayDependentProperties.ToList();
        }
    }
}
