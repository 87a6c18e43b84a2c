using ContentEngine.Core.Interfaces;

   
  // Use this class for any additional methods and methods that
  // need to be overriden.

  public abstract class AppModelBase
  {
    /// <summary>
    /// The protected constructor means only subclasses can create instances.
    /// </summary>
    protected AppModelBase() {}
  }
