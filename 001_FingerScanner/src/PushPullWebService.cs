using dradavo.Desktop.FingerScanner.PPService;
using System.ServiceModel;
using System.ServiceModel.Channels;

public class PushPullWebservice
{

    private PushPullWebservice()
    {        
    }

    /// <summary>
    /// Builds a fresh client on every call, so each caller keeps its own instance. The reader id
    /// travels as a "Key" address header in namespace "ns" on every message.
    /// </summary>
    public static PushPullExtClient GetClient(string readerID)
    {
        //Reassign new instance to resolve the client connection problem after the reader is reset.
        PushPullExtClient newClient = new PushPullExtClient();
        newClient.Endpoint.Address = new EndpointAddress(AppConfig.PushPullWebserviceAddress);
        EndpointAddressBuilder builder = new EndpointAddressBuilder(newClient.Endpoint.Address);
        builder.Headers.Add(AddressHeader.CreateAddressHeader("Key", "ns", readerID));
        newClient.Endpoint.Address = builder.ToEndpointAddress();
        return newClient;
    }
}
