/*
 * Holds a shared product name string constant for UI code.
 */
namespace UI.Constants
{
  public static class ProductNameConstants
  {
    public const string Camtasia = "Camtasia";
  }
}
