using VLToolServices.Classes_Statiques_Générales;
using VLToolServices.Threads;

namespace VLToolServices.TCPServer
{
    /// <summary>
    /// Serveur TCP du grouping : chaque message demande une vérification de la table grouping.
    /// </summary>
    public static class AsynchronousSocketListenerGrouping
    {
        public static void StartListening()
        {
            SocketListener.Listen(Variables.PortGrouping, content =>
            {
                // Une vérification est en cours : on en demande une de plus à sa suite
                if (ThreadGrouping.threadDemarrer)
                    ThreadGrouping.threadQueue = true;
                else
                    ThreadGrouping.startThread();
                return "SUCCESS";
            });
        }
    }
}
