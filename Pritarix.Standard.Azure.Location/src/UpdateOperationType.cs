// Les enum dans des fichiers spécifiques pour évite des problèmes à l'inclusion et à l'initalisation de ces modules
namespace Pritarix.Standard.Azure.Location
{
    public enum UpdateOperationType
    {
        UNDEFINED = -1,
        BY_TIME,
        BY_DISTANCE,
        BY_TIME_OR_DISTANCE,
        BY_TIME_AND_DISTANCE
    };

    public class UpdateOperationMode
    {
        public string Name { get; set; }
        public UpdateOperationType Id { get; set; }

        public UpdateOperationMode()
        {
        }
    }

}
