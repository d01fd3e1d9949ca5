using Android.App;
using Android.Content;
using Android.OS;
using Android.Bluetooth;
using System.Threading.Tasks;
using System.Threading;
using evlaLio.Common;

namespace AndroidApp
{
    /// This service is used to work around a bug in Android 8.1 that cause the list of paired BLuetooth devices to be stale.  
    /// This is done by having this service poll the paried BT deivces every 1 second, until the number of devices changes.  
    /// The service will then send a boardcast indicating to the main application that the wait is complete and the list apeared. 
    /// This will allow the main application to wait until Bluetooth is prepared.  
    [Service]
    public class BluetoothPairingNumberService : Service
    { 
		public const string ACTION_CONNECTED_DEVICES = "com.zenrovio.xf.android.pairingnumberservice.devicesconnected";

        BluetoothAdapter _bluetoothAdapter;
     
        public override IBinder OnBind(Intent intent)
        {
            return null;

        }
 
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        { 
            //store the current number of paried devices
            int numberOfConnectedOnStart = 0;

            BluetoothManager manager = (BluetoothManager)GetSystemService(Context.BluetoothService);    
            _bluetoothAdapter = manager.Adapter;
           
            //get the current number of paired devices
            numberOfConnectedOnStart = _bluetoothAdapter.BondedDevices.Count;
            
			//set up the task to check until the initial number of paired devices bootstrap changes 
			Task.Run(() =>
            {
				// Polls once a second on a pool thread and has no timeout, so if the bonded count
				// never rises above the start value the loop and the service keep running.
				int numberOfConnected;
				do
				{ 
					Thread.Sleep(1000);
					Logger.Debug("Checking connected devices now");

					numberOfConnected = _bluetoothAdapter.BondedDevices.Count;
				} while (numberOfConnectedOnStart >= numberOfConnected);

				//when the number changes send broadcast to main 
				SendBroadcast(new Intent(ACTION_CONNECTED_DEVICES));

				//stop the service 
				StopSelf();
            });

            
            // The broadcast and StopSelf happen later on the background task; this returns at once
            // with the base class default.
            return base.OnStartCommand(intent, flags, startId);
        }
    }

	[BroadcastReceiver]
	public class BluetoothPairingNumberListener : BroadcastReceiver
	{
		private System.Action _callback;

		/// <summary>
		/// The empty constructor leaves the callback null, so an instance built this way would
		/// throw in OnReceive when the action matches.
		/// </summary>
		public BluetoothPairingNumberListener()
		{

		}

		public BluetoothPairingNumberListener(System.Action callback)
		{
			_callback = callback;
			// Registers itself on the application context, so the callback keeps firing until
			// something unregisters this receiver.
			Application.Context.RegisterReceiver(this, new IntentFilter(BluetoothPairingNumberService.ACTION_CONNECTED_DEVICES));
		}

		public override void OnReceive(Context context, Intent intent)
		{
			if (intent.Action == BluetoothPairingNumberService.ACTION_CONNECTED_DEVICES)
			{
				_callback();
			}
		}
	}
}
