/*
 * Describes one input class as Newtonsoft.Json builds it through the marked constructor: a
 * space-free name, a description, field and method members, and nested subclasses forming a tree.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ClassStructureDiagrams.Problems.DataModel
{
    public class InputClass
    {        
        [JsonConstructor]
        public InputClass(string className)
        {
            // Every space is removed, so "Bank Account" becomes "BankAccount"; a null className
            // throws here.
            ClassName = className.Replace(" ", string.Empty);
        }
        public string                         ClassName { get; }
        public string                         Description { get; set; }
        public List<InputClassMember>         Fields { get; set; }
        public List<InputClassMember>         Methods { get; set; }
        public List<InputClass>               Subclasses { get; set; }
    }
}
