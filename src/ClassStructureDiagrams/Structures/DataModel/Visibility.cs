namespace ClassStructureDiagrams.Structures.DataModel
{
    /// <summary>
    /// Members defined as public have no restrictions 
    /// on accessability. Private members can only be accessed 
    /// by the class itself. Protected members can be accessed 
    /// by the class itself along with child classes.
    /// </summary>
    public enum Visibility
    {
        /// <summary>
        /// Public is listed first, so it is the zero value that any unset Visibility field holds.
        /// </summary>
        Public,
        Private,
        Protected
    }
}
