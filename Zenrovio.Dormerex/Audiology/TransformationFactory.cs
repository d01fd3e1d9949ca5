/*
 * Picks the transformation class for a product family group and passes the frequency set provider
 * on to it. ATC and Siria share RoxoTransformations, and Cello and Invent share
 * TatraTransformations. Any other group throws an AudiologyException that names the group.
 */
namespace Zenrovio.Dormerex.Audiology
{
    using Zenrovio.Dormerex.Audiology.Definition;

    public static class TransformationFactory
    {
        public static TransformationBase CreateTransformatonFunction(ProductFamilyGroup pfg, IFrequencySetProvider frequencySetProvider)
        {
            switch (pfg)
            {
                case ProductFamilyGroup.ATC:
                case ProductFamilyGroup.Siria:
                    return new RoxoTransformations(frequencySetProvider);
                case ProductFamilyGroup.Cello:
                case ProductFamilyGroup.Invent:
                    return new TatraTransformations(frequencySetProvider);
                default:
                    throw new AudiologyException("Do not know how to create a tranformation class for product family group " + pfg);
            }
        }
    }
}
