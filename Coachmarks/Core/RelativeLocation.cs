namespace Coachmarks.Core
{
    /// <summary>
	/// The location of an UI element in relation to another element. Values correspond to the position (left, right, etc.) 
	/// of the element relative to it's partner. For example, if an element should be located on the left of a certain element,
	/// the 'RelativeLocation' value of the element is 'ToLeft'.
	/// </summary>
    public enum RelativeLocation
    {
        /// <summary>
        /// BelowCenter and Center place the element relative to its partner's middle rather than an
        /// edge.
        /// </summary>
        ToLeft, ToRight, Above, Below, Center, BelowCenter,
        Top = Above, TopOf = Above, TopCenter = Above, Bottom = Below, BottomOf = Below, BottomCenter = Below,
        LeftCenter = ToLeft, MiddleLeft = ToLeft, RightCenter = ToRight, BelowCentered = BelowCenter
    }
}
