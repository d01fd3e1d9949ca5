/*
 * Kinds of document; with no explicit values, About is 0.
 */
namespace evlaLio.Common
{
   public enum DocumentType
   {
      About,
      Troubleshooting,
      Manual,
   }
}
