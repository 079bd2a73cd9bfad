/*
 * Configures a device's radio, LAN and serial settings over Telnet from a WPF window. The user
 * logs in by IP address. Each button or list change is then sent as an AT command, judged by
 * whether the reply contains OK, and saved with AT&W. After login a loop keeps polling the device
 * and writes the replies into the status boxes. Every command goes through Async, which holds one
 * semaphore so the loop and the UI handlers never mix their replies on the shared client.
 * Async_login alone sets connect_success and auto_status_enabled, which gate the handlers and keep
 * the loop running, and init_process_en lets code change list selections without sending them back
 * to the device.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using PrimS.Telnet;
using FluentAssertions;

namespace WpfApplication1
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class COFDM : Window
    {
        /// <summary>
        /// Builds the window and sets which controls the user can reach before logging in. Both tab
        /// controls and every optional input box start disabled. Each input box is enabled later by
        /// its own checkbox handler, and the tabs are enabled by auto_status_ctl once login has
        /// succeeded.
        /// </summary>
        public COFDM()
        {
            // The handler is registered before InitializeComponent, so an exception thrown while
            // the window is being built also reaches CurrentDomain_UnhandledException and ends the
            // process instead of failing silently.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            InitializeComponent();
            // freq and freq1400 start usable and freq_Copy does not. checkbox1 switches between
            // these two groups, and all three lists send the same AT+MWFREQ2400 command with
            // different index offsets.
            this.freq.IsEnabled = true;
            this.freq1400.IsEnabled = true;
            this.freq_Copy.IsEnabled = false;
            // Both tab controls stay locked until auto_status_ctl runs after a successful login.
            // tabControl opens when the loop starts and tabControl1 opens at the end of its first
            // pass.
            this.tabControl.IsEnabled = false;
			this.tabControl1.IsEnabled = false;
            //=====default disable
            this.textBox6.IsEnabled = false;
            // The serial, RF and mesh input boxes start disabled. Each is enabled only while its
            // checkbox is ticked, through the matching _Checked and _UnChecked handler pair below.
            this.textBox26.IsEnabled = false;            
            this.textBox6_Copy.IsEnabled = false;
            this.textBox26_Copy.IsEnabled = false;
            this.textBox6_Copy1.IsEnabled = false;
            this.textBox26_Copy1.IsEnabled = false;
            this.textBox6_Copy2.IsEnabled = false;
            this.textBox26_Copy2.IsEnabled = false;
            this.textBox6_Copy3.IsEnabled = false;
            this.textBox26_Copy3.IsEnabled = false;
            this.textBox6_Copy4.IsEnabled = false;
            this.textBox26_Copy4.IsEnabled = false;
            this.textBox6_Copy5.IsEnabled = false;
            this.textBox6_Copy6.IsEnabled = false;
            this.textBox6_Copy7.IsEnabled = false;
            this.textBox6_Copy8.IsEnabled = false;
            this.textBox6_Copy9.IsEnabled = false;
            this.textBox6_Copy13.IsEnabled = false;
            this.textBox6_Copy14.IsEnabled = false;
            this.textBox6_Copy15.IsEnabled = false;
            this.textBox6_Copy16.IsEnabled = false;
            this.textBox6_Copy17.IsEnabled = false;
            //2016-12-28
            this.textBox4.IsEnabled = false;
            this.textBox5.IsEnabled = false;
            //2017-5-3
            this.TextBoxMesh.IsEnabled = false;
        }

        /// <summary>
        /// Makes freq_Copy the only usable frequency list and clears the selection in all three.
        /// Setting SelectedIndex to -1 raises SelectionChanged, so init_process_en is held true
        /// around these lines. Without it, each cleared list would send its own AT+MWFREQ2400
        /// command to the device.
        /// </summary>
        private void checkbox1_Checked(object sender, RoutedEventArgs e)
        {
            init_process_en = true;
            this.freq.IsEnabled = false;
            this.freq_Copy .IsEnabled = true;
            this.freq1400.IsEnabled = false;
            this.freq.SelectedIndex = -1;
            this.freq_Copy.SelectedIndex = -1;
            this.freq1400.SelectedIndex = -1;
			init_process_en = false;
        }
        /// <summary>
        /// Enables the four first-port inputs that serial_Click sends for UDP point to point.
        /// serial2_Click reads three of the same boxes for TCP client mode, so this checkbox also
        /// gates the TCP inputs.
        /// </summary>
        private void UDP_part_Checked(object sender, RoutedEventArgs e)
        {
            this.textBox6.IsEnabled = true;
            this.textBox6_Copy.IsEnabled = true;
            this.textBox6_Copy1.IsEnabled = true;
            this.textBox6_Copy2.IsEnabled = true;
        }
        /// <summary>
        /// Enables the five multipoint inputs read by serial_MP_Click. That handler also reads the
        /// character timeout and packet size boxes, which are enabled by ctime_cfg and max_rs_size
        /// rather than here.
        /// </summary>
        private void UDP_MP_part_Checked(object sender, RoutedEventArgs e)
        {
            this.textBox6_Copy5.IsEnabled = true;
            this.textBox6_Copy6.IsEnabled = true;
            this.textBox6_Copy7.IsEnabled = true;
            this.textBox6_Copy8.IsEnabled = true;
            this.textBox6_Copy9.IsEnabled = true;
        }
        
        /// <summary>
        /// Enables the second port's four point-to-point inputs, which serial_Click2 reads in the
        /// same order as serial_Click reads the first port's.
        /// </summary>
        private void UDP2_part_Checked(object sender, RoutedEventArgs e)
        {
            this.textBox26.IsEnabled = true;
            this.textBox26_Copy.IsEnabled = true;
            this.textBox26_Copy1.IsEnabled = true;
            this.textBox26_Copy2.IsEnabled = true;
        }
        /// <summary>
        /// Enables the second port's multipoint inputs read by seria2_MP_Click. That handler shares
        /// its timeout and size boxes with serial_Click2.
        /// </summary>
        private void UDP2_MP_part_Checked(object sender, RoutedEventArgs e)
        {
            this.textBox6_Copy13.IsEnabled = true;
            this.textBox6_Copy14.IsEnabled = true;
            this.textBox6_Copy15.IsEnabled = true;
            this.textBox6_Copy16.IsEnabled = true;
            this.textBox6_Copy17.IsEnabled = true;
        }
        
        /// <summary>
        /// The character timeout box enabled here is read by both serial_Click and serial_MP_Click,
        /// so either button sends its value whenever it holds text.
        /// </summary>
        private void ctime_cfg_Checked(object sender, RoutedEventArgs e)
        {
            this.textBox6_Copy3.IsEnabled = true;
        }
        /// <summary>
        /// The second port's timeout box is shared by serial_Click2 and seria2_MP_Click in the same
        /// way.
        /// </summary>
        private void ctime2_cfg_Checked(object sender, RoutedEventArgs e)
        {
            this.textBox26_Copy3.IsEnabled = true;
        }
        /// <summary>
        /// The first port's max packet size box is shared by serial_Click and serial_MP_Click.
        /// </summary>
        private void max_rs_size_Checked(object sender, RoutedEventArgs e)
        {
            this.textBox6_Copy4.IsEnabled = true;
        }
        /// <summary>
        /// The second port's max packet size box is shared by serial_Click2 and seria2_MP_Click.
        /// </summary>
        private void max_rs_size2_Checked(object sender, RoutedEventArgs e)
        {
            this.textBox26_Copy4.IsEnabled = true;
        }
        /// <summary>
        /// Enables the network ID box that rfnet_Click sends as both network ID and mesh ID.
        /// </summary>
        private void rf_net_box_Checked(object sender, RoutedEventArgs e)
        {
            this.textBox4.IsEnabled = true;
        }
        /// <summary>
        /// Enables the encrypt key box that rfnet_Click sends after a leading 1 argument.
        /// </summary>
        private void rf_erc_box_Checked(object sender, RoutedEventArgs e)
        {
            this.textBox5.IsEnabled = true;
        }

        /// <summary>
        /// Gives frequency entry back to freq and freq1400. Unlike the checked handler, this one
        /// clears no selection, so freq_Copy keeps whatever index it had while it sits disabled.
        /// </summary>
        private void checkbox1_Unchecked(object sender, RoutedEventArgs e)
        {
            init_process_en = true;
            this.freq.IsEnabled = true;
            this.freq1400.IsEnabled = true; 
            this.freq_Copy.IsEnabled = false;
            init_process_en = false;
        }
        /// <summary>
        /// Disabling only greys the boxes out; their text stays. serial_Click and serial2_Click
        /// test nothing but text length, so they still send any text left in these boxes.
        /// </summary>
        private void UDP_part_UnChecked(object sender, RoutedEventArgs e)
        {
            this.textBox6.IsEnabled = false;
            this.textBox6_Copy.IsEnabled = false;
            this.textBox6_Copy1.IsEnabled = false;
            this.textBox6_Copy2.IsEnabled = false;
        }
        /// <summary>
        /// As with the other unchecked handlers, text already typed here is kept, and
        /// serial_MP_Click still reads it when the button is clicked.
        /// </summary>
        private void UDP_MP_part_UnChecked(object sender, RoutedEventArgs e)
        {
            this.textBox6_Copy5.IsEnabled = false;
            this.textBox6_Copy6.IsEnabled = false;
            this.textBox6_Copy7.IsEnabled = false;
            this.textBox6_Copy8.IsEnabled = false;
            this.textBox6_Copy9.IsEnabled = false;
        }
        /// <summary>
        /// Greys out the second port's point-to-point boxes without clearing them; serial_Click2
        /// still reads whatever text they hold.
        /// </summary>
        private void UDP2_part_UnChecked(object sender, RoutedEventArgs e)
        {
            this.textBox26.IsEnabled = false;
            this.textBox26_Copy.IsEnabled = false;
            this.textBox26_Copy1.IsEnabled = false;
            this.textBox26_Copy2.IsEnabled = false;
        }
        /// <summary>
        /// Greys out the second port's multipoint boxes, keeping their text for seria2_MP_Click.
        /// </summary>
        private void UDP2_MP_part_UnChecked(object sender, RoutedEventArgs e)
        {
            this.textBox6_Copy13.IsEnabled = false;
            this.textBox6_Copy14.IsEnabled = false;
            this.textBox6_Copy15.IsEnabled = false;
            this.textBox6_Copy16.IsEnabled = false;
            this.textBox6_Copy17.IsEnabled = false;
        }
        
        /// <summary>
        /// The timeout box is shared by both first-port UDP handlers, so unticking ctime_cfg greys
        /// it out for both of them at once.
        /// </summary>
        private void ctime_cfg_UnChecked(object sender, RoutedEventArgs e)
        {
            this.textBox6_Copy3.IsEnabled = false;
        }
        private void ctime2_cfg_UnChecked(object sender, RoutedEventArgs e)
        {
            this.textBox26_Copy3.IsEnabled = false;
        }
        /// <summary>
        /// Like the timeout box, this size box serves both first-port UDP handlers.
        /// </summary>
        private void max_rs_size_UnChecked(object sender, RoutedEventArgs e)
        {
            this.textBox6_Copy4.IsEnabled = false;
        }
        private void max_rs_size2_UnChecked(object sender, RoutedEventArgs e)
        {
            this.textBox26_Copy4.IsEnabled = false;
        }
        /// <summary>
        /// Text typed earlier stays in textBox4, and rfnet_Click still sends it if it has at least
        /// three characters.
        /// </summary>
        private void rf_net_box_UnChecked(object sender, RoutedEventArgs e)
        {
            this.textBox4.IsEnabled = false;
        }
        /// <summary>
        /// Text left in textBox5 is still sent by rfnet_Click if it has at least eight characters.
        /// </summary>
        private void rf_erc_box_UnChecked(object sender, RoutedEventArgs e)
        {
            this.textBox5.IsEnabled = false;
        }
        //------ 2017-5-3 
        private void rf_mesh_box_Checked(object sender, RoutedEventArgs e)
        {
            // Enables the box whose text ButtonNewMesh_Click sends as the argument of
            // AT+MWVENCRYPT.
            this.TextBoxMesh.IsEnabled = true;
        }
        /// <summary>
        /// Disables the mesh box but keeps its text, which ButtonNewMesh_Click would still send.
        /// </summary>
        private void rf_mesh_box_Unchecked(object sender, RoutedEventArgs e)
        {
            this.TextBoxMesh.IsEnabled = false;
        }

        /// <summary>
        /// Sends the TextBoxMesh text as the whole argument of AT+MWVENCRYPT. It reports PASSED or
        /// FAILED by whether the reply contains OK and then saves with AT&amp;W. Any non-empty text
        /// is accepted. With empty text and a live login, only the generic error line goes to
        /// configbox; without a login, a message box asks the user to log in first.
        /// </summary>
        private async void ButtonNewMesh_Click(object sender, RoutedEventArgs e)
        {
            string ip_5 = this.TextBoxMesh.Text;
            bool set_ip5_exist = false;

            if (ip_5.Length > 0)
            {
                set_ip5_exist = true;
            }
            else
            {
                if (ip_5.Length != 0)
                    System.Windows.MessageBox.Show("Make sure that the RF KEY OFF string's length is no less than 3 !!!");
            }
            if (connect_success && set_ip5_exist)
            {
                string output = null;
                if (set_ip5_exist)
                {
                    // Async returns the reply text up to the device prompt, or an error text if
                    // the exchange threw. OK appearing anywhere in that text counts as success, so
                    // the test is a substring match and not a check of the reply's last line.
                    output = await Async("AT+MWVENCRYPT=" + ip_5);
                    configbox.AppendText("Set RF KEY OFF network id \n");
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the RF KEY OFF id PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the RF KEY OFF id FAILED\n");
                }
                // AT&W is sent even when the setting failed, so whatever the device has accepted
                // so far is saved either way.
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                if (connect_success == false)
                {
                    System.Windows.MessageBox.Show("Make sure that you login first !!!");
                }
                else
                {
                    configbox.AppendText("Error , please remember to set all correct RF data here \n");
                }
            }
        }  

        /// <summary>
        /// Sends TextBoxTEST as a raw command line and then saves with AT&amp;W, following the same
        /// flow as ButtonNewMesh_Click. Text of four or more characters is sent. One to three
        /// characters brings up a length warning and also the generic error line, and empty text
        /// gives only the login or error message.
        /// </summary>
        private async void ButtonTEST_Click(object sender, RoutedEventArgs e)
        {
            string ip_6 = this.TextBoxTEST.Text;
            bool set_ip6_exist = false;

            if (ip_6.Length > 3)
            {
                set_ip6_exist = true;
            }
            else
            {
                if (ip_6.Length != 0)
                    System.Windows.MessageBox.Show("Make sure that the TEST string's length is no less than 3 !!!");
            }
            if (connect_success && set_ip6_exist)
            {
                string output = null;
                if (set_ip6_exist)
                {
                    // The line sent is the letter A followed by the text exactly as typed. For
                    // example, the text T+MWBAND goes out as AT+MWBAND, so the box must hold
                    // everything after that first letter.
                    output = await Async("A" + ip_6);
                    configbox.AppendText("Set TEST network id \n");
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the TEST PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the TEST FAILED\n");
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                if (connect_success == false)
                {
                    System.Windows.MessageBox.Show("Make sure that you login first !!!");
                }
                else
                {
                    configbox.AppendText("Error , please remember to set all correct RF data here \n");
                }
            }
        }  


        //---- end ------
        private int TimeoutMs = 5000;
        /// <summary>
        /// Keeps auto_status_ctl looping. Only Async_login writes it, so once it is true the loop
        /// runs until the program restarts. TimeoutMs above bounds both the login and each reply
        /// read in Async.
        /// </summary>
        private bool auto_status_enabled = false;
        /// <summary>
        /// The gate every handler checks before it talks to the device. Only Async_login changes
        /// it, so nothing in this window logs out short of a restart.
        /// </summary>
        private bool connect_success = false;
        /// <summary>
        /// Set by the ping loops in bConnect_Click and lastIP_Click; when true, those handlers go
        /// on to write the logs, open the client and log in.
        /// </summary>
        private bool ping_test_passed = false;
        /// <summary>
        /// Copied from mimo_answered on each pass of auto_status_ctl. The init handlers use it to
        /// choose their AT+MWFREQ value and their diversity commands, and the loop uses it to
        /// enable one of two button pairs. It stays false until the loop has had an OK reply to
        /// AT+MWMIMO.
        /// </summary>
        private bool real_mimo = false;

        /// <summary>
        /// The single Telnet session, created on port 23 by the two connect handlers and used by
        /// every command. While it is null, Async's write throws and Async returns its error text
        /// instead.
        /// </summary>
        PrimS.Telnet.Client pddl_client = null;
        /// <summary>
        /// Allows one command and its reply at a time. The polling loop and the UI handlers all run
        /// on the UI thread, but each await yields control. Without this lock, a handler's command
        /// could be written while the loop was still waiting for its own reply, and the two replies
        /// would mix.
        /// </summary>
        SemaphoreSlim pddl_client_lock = new SemaphoreSlim(1, 1);
 
        /// <summary>
        /// Transient handles reused by the connect handlers. Each use creates or opens a file,
        /// closes it and sets the field back to null in one step, so the fields hold nothing
        /// between calls.
        /// </summary>
        FileStream log_fs = null;
        StreamWriter log_writer = null;
        /// <summary>
        /// Append-only history of successful connects, one timestamped line per connect, written by
        /// both connect handlers.
        /// </summary>
        string log_fs_name = "TDD_IP_log_COFDM.txt";
        /// <summary>
        /// Holds only the most recent connected IP, on its first line. bConnect_Click overwrites it
        /// and lastIP_Click reads it back.
        /// </summary>
        string log_fs_rd_name = "iptmp_COFDM";
        /// <summary>
        /// The user name and key that Async_login passes to TryLoginAsync.
        /// </summary>
        string user_name = "admin";
        string user_key = "YOUR_PASSWORD";
        /// <summary>
        /// While true, every SelectionChanged handler returns at once, so code can set list
        /// selections without sending commands. Whoever raises it must lower it again, or all list
        /// handlers stay silent.
        /// </summary>
        bool init_process_en = false;

        /// <summary>
        /// Connects to the IP typed in textBox1. It makes sure both local files exist, pings the
        /// address up to twice, records the IP, opens the Telnet client and logs in. On success it
        /// shows the online state and starts the polling loop; on login failure it restarts the
        /// program. Once connect_success is true, further clicks only print a warning.
        /// </summary>
        private async void bConnect_Click(object sender, RoutedEventArgs e)
        {
            string ip = textBox1.Text;

            // Creating empty files up front lets the StreamWriter calls below and lastIP_Click's
            // existence check find them. The stream is closed at once so that the writers can open
            // the same file.
            if (false == File.Exists(log_fs_name))
            {
                log_fs = File.Create(log_fs_name);
                log_fs.Close();
                log_fs = null;
            }

            if (false == File.Exists(log_fs_rd_name))
            {
                log_fs = File.Create(log_fs_rd_name);
                log_fs.Close();
                log_fs = null;
            }

            if (connect_success == false)
            {
                if (ip.Length == 0)
                {
                    configbox.AppendText("Warning , please input the IP to log in system \n");
                }
                else
                {
                    //check IP data first
                    configbox.AppendText("IP address to connect : " + ip + "\n");

                    System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping();
                    System.Net.NetworkInformation.PingReply reply = null;
                    // Two attempts at most, stopping at the first reply whose status is Success.
                    // An exception from Send, such as an address that cannot be resolved, is
                    // written to configbox and the next attempt runs.
                    for (int i = 0; i < 2; i++)
                    {
                        try
                        {
                            reply = pingSender.Send(ip);
                            if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                            {
                                ping_test_passed = true;
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            ping_test_passed = false;
                            configbox.AppendText(ex.Message);
                        }
                    }
                    if (ping_test_passed)
                    {
                        // append: true adds a line to the history log. The writer is flushed,
                        // closed and released right away, so the file is not held open during the
                        // long-running login and polling.
                        log_writer = new StreamWriter(log_fs_name, true, Encoding.Default);
                        log_writer.WriteLine(DateTime.Now.ToString() + " : IP LOG with  " + ip);
                        log_writer.Flush();
                        log_writer.Close();
                        log_writer = null;

                        //write temp file
                        log_writer = new StreamWriter(log_fs_rd_name, false, Encoding.Default);
                        log_writer.WriteLine(ip);
                        log_writer.Flush();
                        log_writer.Close();
                        log_writer = null;

                        configbox.AppendText("Connection Succesful : " + ip + "\n");
                        //2017-06-8 add password control ....
                        try
                        {
                            // Port 23 is the Telnet port. If construction throws, only the message
                            // is shown. Async_login then fails inside its try, because the client
                            // is missing or not connected, and reports a failed login.
                            pddl_client = new Client(ip, 23, new System.Threading.CancellationToken());
                        }
                        catch (Exception ex)
                        {
                            configbox.AppendText(ex.Message);
                        }
                        string output = await Async_login(ip);
                        configbox.AppendText(output);
                        // auto_status_enabled is false only after a failed login, and the program
                        // then restarts with every flag reset. Otherwise the online label is set
                        // and auto_status_ctl is started without await, so this handler returns
                        // while the loop keeps running.
                        if (auto_status_enabled == false)
                        {
                            System.Windows.Forms.Application.Restart();
                            System.Windows.Application.Current.Shutdown();
                            return;
                        }
                        //---- << 2016-03-31
                        Async_lookup_netconnect();
                        //------ 2016-03-31 >> 
                        auto_status_ctl();
                    }
                    else
                    {
                        configbox.AppendText("Device not connected\n");
                    }
                }
            }
            else
            {
                configbox.AppendText("Warning , now no need to connect again , system is working .... \n");
            }
        }

        /// <summary>
        /// Reconnects to the IP saved in the temp file by an earlier bConnect_Click, using the same
        /// ping, log, Telnet and login steps. It appends to the history log but leaves the temp
        /// file unchanged, since the file already holds this IP.
        /// </summary>
        private async void lastIP_Click(object sender, RoutedEventArgs e)
        {
            if (false == File.Exists(log_fs_rd_name))
            {
                System.Windows.MessageBox.Show("Sorry , there is no log_in record in local folder , you need to log in normal way !!!");
                return;
            }
            StreamReader rd_log = new StreamReader(log_fs_rd_name, Encoding.Default);
            string ip = rd_log.ReadLine();
            rd_log.Close();
            rd_log = null;

            // ReadLine returns null for an empty file. That happens when bConnect_Click has
            // created the file but no connect has succeeded yet.
            if (ip == null)
            {
                System.Windows.MessageBox.Show("Sorry , there is no log_in record in local folder , you need to log in normal way !!!");
                return;
            }
            if (connect_success == false)
            {
                // A blank first line gives an empty string rather than null, so it passes the null
                // check above and ends here.
                if (ip.Length == 0)
                {
                    configbox.AppendText("Warning , please input the IP to log in system \n");
                }
                else
                {
                    //check IP data first
                    configbox.AppendText("IP address to connect : " + ip + "\n");

                    System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping();
                    System.Net.NetworkInformation.PingReply reply = null;
                    for (int i = 0; i < 2; i++)
                    {
                        try
                        {
                            reply = pingSender.Send(ip);
                            if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                            {
                                ping_test_passed = true;
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            ping_test_passed = false;
                            configbox.AppendText(ex.Message);
                        }
                    }
                    if (ping_test_passed)
                    {
                        log_writer = new StreamWriter(log_fs_name, true, Encoding.Default);
                        log_writer.WriteLine(System.DateTime.Now.ToString() + " : IP LOG with  " + ip);
                        log_writer.Flush();
                        log_writer.Close();
                        log_writer = null;

                        configbox.AppendText("Connection Succesful : " + ip + "\n");
                        //2017-06-8 add password control ....
                        try
                        {
                            pddl_client = new Client(ip, 23, new System.Threading.CancellationToken());
                        }
                        catch (Exception ex)
                        {
                            configbox.AppendText(ex.Message);
                        }
                        string output = await Async_login(ip);
                        configbox.AppendText(output);
                        // Same rule as in bConnect_Click: a failed login restarts the program; a
                        // successful one starts the status loop.
                        if (auto_status_enabled == false)
                        {
                            System.Windows.Forms.Application.Restart();
                            System.Windows.Application.Current.Shutdown();
                            return;
                        }
                        //---- << 2016-03-31
                        Async_lookup_netconnect();
                        //------ 2016-03-31 >> 
                        auto_status_ctl();
                    }
                    else
                    {
                        configbox.AppendText("Device not connected\n");
                    }
                }
            }
            else
            {
                configbox.AppendText("Warning , now no need to connect again , system is working .... \n");
            }
        }

        /// <summary>
        /// Application.Restart from Windows Forms starts a new copy of the program, and Shutdown
        /// then closes this WPF instance. Restarting is the only way the code clears
        /// connect_success and stops the polling loop.
        /// </summary>
        private void restart_Click(object sender, RoutedEventArgs e)
        {
            //need close the program , then config again ....
            System.Windows.Forms.Application.Restart();
            System.Windows.Application.Current.Shutdown();
        }
        /// <summary>
        /// Sets the device's static LAN address, mask and gateway. It derives a DHCP pool on the
        /// same subnet that stays clear of the new address, saves with AT&amp;W, tells the user and
        /// then restarts the program. All three boxes must be filled and a login must exist,
        /// otherwise nothing is sent.
        /// </summary>
        private async void setIP_Click(object sender, RoutedEventArgs e)
        {
            string ip_0 = textBox3.Text;  //ip address ;
            string ip_1 = textBox.Text;  //id mask;
            string ip_2 = textBox2.Text;  //gateway ;

            // Splits on literal dots to get the four parts of the address.
            string RegexStr = @"\.";
            Regex spl_regex = new Regex(RegexStr);

            int str_0_ip_to_num = 0;
            int num_of_dhcp_addr = 0;
            string ip_dhcp_0 = null;
            bool set_ip0_exist = false;
            bool set_ip1_exist = false;
            bool set_ip2_exist = false;

            // Only the dotted four-number form is accepted. Each part may have one to three
            // digits, so the last part parsed below is at most 999 and Int32.Parse cannot fail on
            // it.
            if (Regex.IsMatch(ip_0, @"^\d{1,3}(\.\d{1,3}){3}$"))
            {
                set_ip0_exist = true;
                //prepare the DHCP server range in this IP range ....
                string[] str_0 = spl_regex.Split(ip_0);
                str_0_ip_to_num = Int32.Parse(str_0[3]);
                // A low last part puts the pool above the address and a high one puts it below.
                // For 10, the pool starts at 11 and holds 254 - 11 = 243 addresses. For 200, it
                // holds 197 addresses starting at 2, so the pool ends at 198, below 200.
                if (str_0_ip_to_num < 128)
                {
                    str_0_ip_to_num += 1;
                    num_of_dhcp_addr = 254 - str_0_ip_to_num;
                }
                else
                {
                    num_of_dhcp_addr = str_0_ip_to_num - 3;
                    str_0_ip_to_num = 2;
                }
                ip_dhcp_0 = str_0[0] + "." + str_0[1] + "." + str_0[2] + "." + str_0_ip_to_num.ToString();           
            }
            // Mask and gateway are tested only for being non-empty. Whether their format is valid
            // shows up only in the device's reply to the command below.
            if (ip_1.Length != 0)
            {
                set_ip1_exist = true;
            }
            if (ip_2.Length != 0)
            {
                set_ip2_exist = true;
            }

            if (connect_success && set_ip0_exist && set_ip1_exist && set_ip2_exist)
            {
                // Edits index 0 of the lan entry with textBox3, textBox and textBox2 in that
                // order.
                string output = await Async("AT+MNLAN=lan,EDIT,0," + ip_0 + "," + ip_1 + "," + ip_2);
                configbox.AppendText("SET LAN\n");
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the lan static PASSED\n");
                else
                    configbox.AppendText("ERROR : Set the lan static FAILED\n");

                //write softdog log file
                string lan_log_fs_name = "TDD_IP_log.txt";
                // This log is a separate file from the connect history. It is created empty if
                // missing and then gets one timestamped line appended. The locals log_fs and
                // log_writer hide the fields of the same names.
                if (false == File.Exists(lan_log_fs_name))
                {
                    FileStream log_fs = File.Create(lan_log_fs_name);

                    log_fs.Close();
                }
                StreamWriter log_writer = new StreamWriter(lan_log_fs_name, true, Encoding.Default);
                log_writer.WriteLine(DateTime.Now.ToString() + " : SET new static LAN IP with   " + ip_0);
                log_writer.Close();
                // Pool start and size come from the calculation above; the last argument is passed
                // through unchanged.
                output = await Async("AT+MNLANDHCP=lan,1," + ip_dhcp_0 + "," + num_of_dhcp_addr.ToString() + ",720");
                configbox.AppendText("SET DHCP\n");
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the dhcp server PASSED\n");
                else
                    configbox.AppendText("ERROR : Set the dhcp server FAILED\n");
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
                // Once AT&W has been sent, the program shows this message and restarts, which ends
                // the Telnet session opened to the old address.
                System.Windows.MessageBox.Show("For config IP address , it need to exit the program , then you open again !!!!!!");

                //end program and start program to change .... ..
                System.Windows.Forms.Application.Restart();
                System.Windows.Application.Current.Shutdown();
            }
            else
            {
                if (connect_success == false)
                {
                    System.Windows.MessageBox.Show("Make sure that you login first !!!");
                }
                else
                {
                    configbox.AppendText("Error , please remember to set all correct IP data here \n");
                }
            }
        }

        /// <summary>
        /// Sends the RF network ID from textBox4 and the encrypt key from textBox5; either one
        /// alone is enough. The ID needs at least 3 characters and the key at least 8. Shorter
        /// non-empty text brings up a warning and that part is skipped, and the other part is still
        /// sent if valid.
        /// </summary>
        private async void rfnet_Click(object sender, RoutedEventArgs e)
        {
            string ip_3 = textBox4.Text;  //net id ;
            string ip_4 = textBox5.Text;  //encrypt key ;
            bool set_ip3_exist = false;
            bool set_ip4_exist = false;

            if (ip_3.Length > 2)
            {
                set_ip3_exist = true;
            }
            else
            {
                if (ip_3.Length != 0)
                    System.Windows.MessageBox.Show("Make sure that the RF net ID string's length is no less than 3 !!!");
            }
            if (ip_4.Length > 7)
            {
                set_ip4_exist = true;
            }
            else
            {
                if (ip_4.Length != 0)
                    System.Windows.MessageBox.Show("Make sure that the RF encrypt key string's length is no less than 8 !!!");
            }
            if (connect_success && (set_ip3_exist || set_ip4_exist))
            {
                string output = null;
                if (set_ip3_exist)
                {
                    // The same ID is set as both the network ID and the mesh ID. Only the mesh
                    // command's reply is kept in output, so the PASSED or FAILED line reflects
                    // that second command.
                    output = await Async("AT+MWNETWORKID=" + ip_3);
                    output = await Async("AT+MWMESHID=" + ip_3);
                    configbox.AppendText("Set rf network id \n");
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the rf net id PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the rf net id FAILED\n");
                }
                if (set_ip4_exist)
                {
                    // The key follows a leading 1 argument, which is the same form the init
                    // sequences use.
                    output = await Async("AT+MWVENCRYPT=1," + ip_4);
                    configbox.AppendText("Set rf encrypt key");
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the rf key PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the rf key FAILED\n");
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                if (connect_success == false)
                {
                    System.Windows.MessageBox.Show("Make sure that you login first !!!");
                }
                else
                {
                    configbox.AppendText("Error , please remember to set all correct RF data here \n");
                }
            }
        }


        /// <summary>
        /// Sets the first serial port to UDP point to point and, optionally, its character timeout
        /// and max packet size. &amp;&amp; binds tighter than ||, so the guard passes when all four
        /// UDP boxes are filled, or when the timeout box or the size box alone has text. Each part
        /// is then sent only if its own inputs are present: with only the timeout box filled, just
        /// AT+MCCT2 and AT&amp;W go out.
        /// </summary>
        private async void serial_Click(object sender, RoutedEventArgs e)
        {
            string ip_0 = textBox6.Text;  //ip ;
            string ip_1 = textBox6_Copy.Text;  //src_port;
            string ip_2 = textBox6_Copy1.Text;  //dst_port;
            string ip_3 = textBox6_Copy2.Text;  //destip;
            string ip_4 = textBox6_Copy3.Text;  //nocharacter;
            string ip_5 = textBox6_Copy4.Text;  //rs_size;
            bool set_ip0_exist = false;
            bool set_ip1_exist = false;
            bool set_ip2_exist = false;
            bool set_ip3_exist = false;
            bool set_ip4_exist = false;
            bool set_ip5_exist = false;

            if (ip_0.Length != 0)
            {
                set_ip0_exist = true;
            }
            if (ip_1.Length != 0)
            {
                set_ip1_exist = true;
            }
            if (ip_2.Length != 0)
            {
                set_ip2_exist = true;
            }
            if (ip_3.Length != 0)
            {
                set_ip3_exist = true;
            }
            if (ip_4.Length != 0)
            {
                set_ip4_exist = true;
            }
            if (ip_5.Length != 0)
            {
                set_ip5_exist = true;
            }
            if (connect_success && (set_ip0_exist && set_ip1_exist && set_ip2_exist && set_ip3_exist || set_ip4_exist || set_ip5_exist))
            {
                string output = null;
                if (set_ip0_exist && set_ip1_exist && set_ip2_exist && set_ip3_exist)
                {
                    configbox.AppendText("Set serial UDP point to point mode\n");
                    // The mode is set before the UDP parameters. The status loop labels mode 3 as
                    // UDP point to point.
                    output = await Async("AT+MCIPM2=3");
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the serial UDP point to point mode PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the serial UDP point to point mode FAILED\n");

                    configbox.AppendText("Set serial UDP data\n");
                    // Arguments follow the box order textBox6, textBox6_Copy, textBox6_Copy1,
                    // textBox6_Copy2, joined with commas.
                    output = await Async("AT+MCUPP2=" + ip_0 + "," + ip_1 + "," + ip_2 + "," + ip_3);
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the serial UDP data PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the serial UDP data FAILED\n");
                }
                if (set_ip4_exist)
                {
                    configbox.AppendText("Set serial character timeout value\n");
                    output = await Async("AT+MCCT2=" + ip_4);
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the serial character timeout value PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the serial character timeout value FAILED\n");
                }
                if (set_ip5_exist)
                {
                    configbox.AppendText("Set serial max packet size\n");
                    output = await Async("AT+MCMPS2=" + ip_5);
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the serial max packet size PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the serial max packet size FAILED\n");
                }
                // One save at the end covers every part that was sent.
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                if (connect_success == false)
                {
                    System.Windows.MessageBox.Show("Make sure that you login first !!!");
                }
                else
                {
                    configbox.AppendText("Error , please remember to set all correct serial data here \n");
                }
            }
        }

        /// <summary>
        /// Multipoint version for the first port: it sets mode 5 and sends five values with
        /// AT+MCUPMM2, the fifth from textBox6_Copy9. The guard and the timeout and size steps
        /// match serial_Click and read the same two boxes, so a value typed there is sent by
        /// whichever of the two buttons is clicked.
        /// </summary>
        private async void serial_MP_Click(object sender, RoutedEventArgs e)
        {
            string ip_0 = textBox6_Copy5.Text;  //ip ;
            string ip_1 = textBox6_Copy6.Text;  //src_port;
            string ip_2 = textBox6_Copy7.Text;  //dst_port;
            string ip_3 = textBox6_Copy8.Text;  //sec_destip;
            string ip_9 = textBox6_Copy9.Text;  //thi_destip;
            string ip_4 = textBox6_Copy3.Text;  //nocharacter;
            string ip_5 = textBox6_Copy4.Text;  //rs_size;
            bool set_ip0_exist = false;
            bool set_ip1_exist = false;
            bool set_ip2_exist = false;
            bool set_ip3_exist = false;
            bool set_ip4_exist = false;
            bool set_ip5_exist = false;
            bool set_ip9_exist = false;

            if (ip_0.Length != 0)
            {
                set_ip0_exist = true;
            }
            if (ip_1.Length != 0)
            {
                set_ip1_exist = true;
            }
            if (ip_2.Length != 0)
            {
                set_ip2_exist = true;
            }
            if (ip_3.Length != 0)
            {
                set_ip3_exist = true;
            }
            if (ip_4.Length != 0)
            {
                set_ip4_exist = true;
            }
            if (ip_5.Length != 0)
            {
                set_ip5_exist = true;
            }
            if (ip_9.Length != 0)
            {
                set_ip9_exist = true;
            }
            if (connect_success && (set_ip0_exist && set_ip1_exist && set_ip2_exist && set_ip3_exist || set_ip4_exist || set_ip5_exist))
            {
                string output = null;
                if (set_ip0_exist && set_ip1_exist && set_ip2_exist && set_ip3_exist)
                {
                    configbox.AppendText("Set serial UDP point to point mode\n");
                    // The status loop labels only modes 3 and 0, so after mode 5 the serial mode
                    // label keeps its previous text.
                    output = await Async("AT+MCIPM2=5");
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the serial UDP point to point mode PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the serial UDP point to point mode FAILED\n");

                    configbox.AppendText("Set serial UDP data\n");
                    // Five values in box order, the last from textBox6_Copy9.
                    output = await Async("AT+MCUPMM2=" + ip_0 + "," + ip_1 + "," + ip_2 + "," + ip_3 + "," + ip_9);
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the serial UDP data PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the serial UDP data FAILED\n");
                }
                if (set_ip4_exist)
                {
                    configbox.AppendText("Set serial character timeout value\n");
                    output = await Async("AT+MCCT2=" + ip_4);
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the serial character timeout value PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the serial character timeout value FAILED\n");
                }
                if (set_ip5_exist)
                {
                    configbox.AppendText("Set serial max packet size\n");
                    output = await Async("AT+MCMPS2=" + ip_5);
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the serial max packet size PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the serial max packet size FAILED\n");
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                if (connect_success == false)
                {
                    System.Windows.MessageBox.Show("Make sure that you login first !!!");
                }
                else
                {
                    configbox.AppendText("Error , please remember to set all correct serial data here \n");
                }
            }
        } 
        //2016-12-30
        private async void serial_Click2(object sender, RoutedEventArgs e)
        {
            // Second-port counterpart of serial_Click. It uses the same guard and steps but with
            // the textBox26 boxes, and each AT+MUSB command carries a leading 0 argument in front
            // of the values.
            string ip_0 = textBox26.Text;  //ip ;
            string ip_1 = textBox26_Copy.Text;  //src_port;
            string ip_2 = textBox26_Copy1.Text;  //dst_port;
            string ip_3 = textBox26_Copy2.Text;  //destip;
            string ip_4 = textBox26_Copy3.Text;  //nocharacter;
            string ip_5 = textBox26_Copy4.Text;  //rs_size;
            bool set_ip0_exist = false;
            bool set_ip1_exist = false;
            bool set_ip2_exist = false;
            bool set_ip3_exist = false;
            bool set_ip4_exist = false;
            bool set_ip5_exist = false;

            if (ip_0.Length != 0)
            {
                set_ip0_exist = true;
            }
            if (ip_1.Length != 0)
            {
                set_ip1_exist = true;
            }
            if (ip_2.Length != 0)
            {
                set_ip2_exist = true;
            }
            if (ip_3.Length != 0)
            {
                set_ip3_exist = true;
            }
            if (ip_4.Length != 0)
            {
                set_ip4_exist = true;
            }
            if (ip_5.Length != 0)
            {
                set_ip5_exist = true;
            }
            if (connect_success && (set_ip0_exist && set_ip1_exist && set_ip2_exist && set_ip3_exist || set_ip4_exist || set_ip5_exist))
            {
                string output = null;
                if (set_ip0_exist && set_ip1_exist && set_ip2_exist && set_ip3_exist)
                {
                    configbox.AppendText("Set serial UDP point to point mode\n");
                    // Same mode value 3 as the first port, placed after the leading 0 argument.
                    output = await Async("AT+MUSBIPM=0,3");
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the serial UDP point to point mode PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the serial UDP point to point mode FAILED\n");

                    configbox.AppendText("Set serial UDP data\n");
                    output = await Async("AT+MUSBUPP=0," + ip_0 + "," + ip_1 + "," + ip_2 + "," + ip_3);
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the serial UDP data PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the serial UDP data FAILED\n");
                }
                if (set_ip4_exist)
                {
                    configbox.AppendText("Set serial character timeout value\n");
                    output = await Async("AT+MUSBCT=0," + ip_4);
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the serial character timeout value PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the serial character timeout value FAILED\n");
                }
                if (set_ip5_exist)
                {
                    configbox.AppendText("Set serial max packet size\n");
                    output = await Async("AT+MUSBMPS=0," + ip_5);
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the serial max packet size PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the serial max packet size FAILED\n");
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                if (connect_success == false)
                {
                    System.Windows.MessageBox.Show("Make sure that you login first !!!");
                }
                else
                {
                    configbox.AppendText("Error , please remember to set all correct serial data here \n");
                }
            }
        }

        /// <summary>
        /// Multipoint version for the second port. It combines the textBox6_Copy13 to
        /// textBox6_Copy17 boxes with the second port's timeout and size boxes, textBox26_Copy3 and
        /// textBox26_Copy4, which serial_Click2 reads as well.
        /// </summary>
        private async void seria2_MP_Click(object sender, RoutedEventArgs e)
        {
            string ip_0 = textBox6_Copy13.Text;  //ip ;
            string ip_1 = textBox6_Copy14.Text;  //src_port;
            string ip_2 = textBox6_Copy15.Text;  //dst_port;
            string ip_3 = textBox6_Copy16.Text;  //sec_destip;
            string ip_9 = textBox6_Copy17.Text;  //thi_destip;
            string ip_4 = textBox26_Copy3.Text;  //nocharacter;
            string ip_5 = textBox26_Copy4.Text;  //rs_size;
            bool set_ip0_exist = false;
            bool set_ip1_exist = false;
            bool set_ip2_exist = false;
            bool set_ip3_exist = false;
            bool set_ip4_exist = false;
            bool set_ip5_exist = false;
            bool set_ip9_exist = false;

            if (ip_0.Length != 0)
            {
                set_ip0_exist = true;
            }
            if (ip_1.Length != 0)
            {
                set_ip1_exist = true;
            }
            if (ip_2.Length != 0)
            {
                set_ip2_exist = true;
            }
            if (ip_3.Length != 0)
            {
                set_ip3_exist = true;
            }
            if (ip_4.Length != 0)
            {
                set_ip4_exist = true;
            }
            if (ip_5.Length != 0)
            {
                set_ip5_exist = true;
            }
            if (ip_9.Length != 0)
            {
                set_ip9_exist = true;
            }
            if (connect_success && (set_ip0_exist && set_ip1_exist && set_ip2_exist && set_ip3_exist || set_ip4_exist || set_ip5_exist))
            {
                string output=null;
                if (set_ip0_exist && set_ip1_exist && set_ip2_exist && set_ip3_exist)
                {
                    configbox.AppendText("Set serial UDP point to point mode\n");
                    output = await Async("AT+MUSBIPM=0,5");
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the serial UDP point to point mode PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the serial UDP point to point mode FAILED\n");

                    configbox.AppendText("Set serial UDP data\n");
                    // Five values after the leading 0, in the order textBox6_Copy13 to
                    // textBox6_Copy17.
                    output = await Async("AT+MUSBUPMM=0," + ip_0 + "," + ip_1 + "," + ip_2 + "," + ip_3 + "," + ip_9);
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the serial UDP data PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the serial UDP data FAILED\n");
                }
                if (set_ip4_exist)
                {
                    configbox.AppendText("Set serial character timeout value\n");
                    output = await Async("AT+MUSBCT=0," + ip_4);
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the serial character timeout value PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the serial character timeout value FAILED\n");
                }
                if (set_ip5_exist)
                {
                    configbox.AppendText("Set serial max packet size\n");
                    output = await Async("AT+MUSBMPS=0," + ip_5);
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the serial max packet size PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the serial max packet size FAILED\n");
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                if (connect_success == false)
                {
                    System.Windows.MessageBox.Show("Make sure that you login first !!!");
                }
                else
                {
                    configbox.AppendText("Error , please remember to set all correct serial data here \n");
                }
            }
        }



        /// <summary>
        /// Puts the first serial port in TCP client mode with three values. It reuses textBox6,
        /// textBox6_Copy and textBox6_Copy2 from the UDP inputs, so UDP_part must be ticked to edit
        /// them. Unlike the UDP handlers, all three values are required and no part is optional.
        /// </summary>
        private async void serial2_Click(object sender, RoutedEventArgs e)
        {
            string ip_0 = textBox6.Text;  //ip ;
            string ip_1 = textBox6_Copy.Text;  //dst_port;
            string ip_3 = textBox6_Copy2.Text;  //destip;
            bool set_ip0_exist = false;
            bool set_ip1_exist = false;
            bool set_ip3_exist = false;

            if (ip_0.Length != 0)
            {
                set_ip0_exist = true;
            }
            if (ip_1.Length != 0)
            {
                set_ip1_exist = true;
            }
            if (ip_3.Length != 0)
            {
                set_ip3_exist = true;
            }
            if (connect_success && set_ip0_exist && set_ip1_exist && set_ip3_exist)
            {
                configbox.AppendText("Set serial TCP Client mode\n");
                // The status loop labels mode 0 as TCP Client.
                string output = await Async("AT+MCIPM2=0");
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the serial TCP Client mode PASSED\n");
                else
                    configbox.AppendText("ERROR : Set the serial TCP Client mode FAILED\n");

                configbox.AppendText("Set serial TCP client data\n");
                output = await Async("AT+MCTC2=" + ip_0 + "," + ip_1 + "," + ip_3);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the serial TCP client data PASSED\n");
                else
                    configbox.AppendText("ERROR : Set the serial TCP client data FAILED\n");

                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                if (connect_success == false)
                {
                    System.Windows.MessageBox.Show("Make sure that you login first !!!");
                }
                else
                {
                    configbox.AppendText("Error , please remember to set all correct serial data here \n");
                }
            }
        }

        /// <summary>
        /// The list handlers from here on share one pattern. Each returns at once while
        /// init_process_en is set and sends the selected index as the command argument. If the
        /// reply lacks OK it clears the selection, and it saves with AT&amp;W either way. Without a
        /// login, it shows a message and clears the selection.
        /// </summary>
        private async void txrate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (init_process_en == true)
                return;
            if (connect_success)
            {
                // The index maps straight to the argument: the third item sends AT+MWVRATE=2. The
                // status loop sets txrate back from the Rate reply the same way.
                int txr = txrate.SelectedIndex;

                string input_chars = "AT+MWVRATE=" + txr.ToString();
                string output = await Async(input_chars);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the RF TX rate PASSED\n");
                else
                {
                    configbox.AppendText("ERROR : Set the RF TX rate FAILED\n");
                    // Clearing the selection leaves the list blank, so it no longer shows a value
                    // the device has not taken.
                    txrate.SelectedIndex = -1;
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                System.Windows.MessageBox.Show("Make sure that you login first !!!");
                txrate.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// Same pattern, sending the txrate2 index with AT+MWMCASTRT.
        /// </summary>
        private async void txrate2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (init_process_en == true)
                return;
            if (connect_success)
            {
                int txr = txrate2.SelectedIndex;

                string input_chars = "AT+MWMCASTRT=" + txr.ToString();
                string output = await Async(input_chars);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the RF TX rate PASSED\n");
                else
                {
                    configbox.AppendText("ERROR : Set the RF TX rate FAILED\n");
                    txrate2.SelectedIndex = -1;
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                System.Windows.MessageBox.Show("Make sure that you login first !!!");
                txrate2.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Sends the txrate21 index with AT+MWEXTADDR. The status loop sets txrate21 from the
        /// MWEXTADDR reply.
        /// </summary>
        private async void txrate21_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (init_process_en == true)
                return;
            if (connect_success)
            {
                int txr = txrate21.SelectedIndex;

                string input_chars = "AT+MWEXTADDR=" + txr.ToString();
                string output = await Async(input_chars);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the RF TX rate PASSED\n");
                else
                {
                    configbox.AppendText("ERROR : Set the RF TX rate FAILED\n");
                    txrate21.SelectedIndex = -1;
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                System.Windows.MessageBox.Show("Make sure that you login first !!!");
                txrate21.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// The index follows a fixed leading 1 argument to AT+MWCRATE. AUTORATEOFF_Click sends the
        /// same command with a single 0 instead.
        /// </summary>
        private async void AUTO_RATE_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (init_process_en == true)
                return;
            if (connect_success)
            {
                int txr = AUTO_RATE.SelectedIndex;

                string input_chars = "AT+MWCRATE=1," + txr.ToString();
                string output = await Async(input_chars);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the RF AUTO rate PASSED\n");
                else
                {
                    configbox.AppendText("ERROR : Set the RF AUTO rate FAILED\n");
                    AUTO_RATE.SelectedIndex = -1;
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                System.Windows.MessageBox.Show("Make sure that you login first !!!");
                AUTO_RATE.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Runs for any exception that no handler caught, on any thread. The details go to the
        /// console and the process ends at once with exit code -1.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Console.WriteLine(e.ExceptionObject.ToString());
            Environment.Exit(-1);
        }

        /// <summary>
        /// Every power index n sends n + 7, so index 0 sends 7 and index 23 sends 30. The status
        /// loop inverts this with value - 10 + 3: a reported 30 selects index 23, the item that
        /// sends 30 again.
        /// </summary>
        private async void power_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (init_process_en == true)
                return;
            // The label is set only for user changes, since changes made by the loop return at the
            // check above.
            this.textBlock_Copy1.Text = "TX Power";
            if (connect_success)
            {
                int Mpow = (power.SelectedIndex == 0) ? 7 : (power.SelectedIndex + 7);
                string input_chars = "AT+MWTXPOWER=" + Mpow.ToString();
                string output = await Async(input_chars);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the RF TX power PASSED\n");
                else
                {
                    configbox.AppendText("ERROR : Set the RF TX power FAILED\n");
                    power.SelectedIndex = -1;
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                System.Windows.MessageBox.Show("Make sure that you login first !!!");
                power.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// The index is sent unchanged with AT+MWBAND, and the loop sets channelbw back from the
        /// bandwidth reply the same way.
        /// </summary>
        private async void channelbw_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (init_process_en == true)
                return;
            if (connect_success)
            {
                int band = channelbw.SelectedIndex;
                string input_chars = "AT+MWBAND=" + band.ToString();
                string output = await Async(input_chars);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the RF band width rate PASSED\n");
                else
                {
                    configbox.AppendText("ERROR : Set the RF band width FAILED\n");
                    channelbw.SelectedIndex = -1;
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                System.Windows.MessageBox.Show("Make sure that you login first !!!");
                channelbw.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// The index is sent unchanged with AT+MWEMINF. The status loop shows the EMI reply line in
        /// rf_tblk_4 but does not select anything in this list.
        /// </summary>
        private async void EMI_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (init_process_en == true)
                return;
            if (connect_success)
            {
                int emi = EMI.SelectedIndex;
                string input_chars = "AT+MWEMINF=" + emi.ToString();
                string output = await Async(input_chars);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the RF band width rate PASSED\n");
                else
                {
                    configbox.AppendText("ERROR : Set the RF band width FAILED\n");
                    EMI.SelectedIndex = -1;
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                System.Windows.MessageBox.Show("Make sure that you login first !!!");
                EMI.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Distance is (index + 1) * 1000, so index 0 sends 1000 and index 29 sends 30000. The loop
        /// reverses it with integer division: a reported 30000 selects 29, and 1500 selects index
        /// 0.
        /// </summary>
        private async void dist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (init_process_en == true)
                return;
            if (connect_success)
            {
                int dis = (dist.SelectedIndex + 1) * 1000;

                string input_chars = "AT+MWDISTANCE=" + dis.ToString();
                string output = await Async(input_chars);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the RF distance PASSED\n");
                else
                {
                    configbox.AppendText("ERROR : Set the RF distance FAILED\n");
                    dist.SelectedIndex = -1;
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                System.Windows.MessageBox.Show("Make sure that you login first !!!");
                dist.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// freq's index n sends channel n + 1 with AT+MWFREQ2400. All three frequency lists use
        /// this command with different offsets, and the loop fills all three from one reply.
        /// </summary>
        private async void freq_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (init_process_en == true)
                return;
            if (connect_success)
            {
                int freqc = freq.SelectedIndex + 1;


                string input_chars = "AT+MWFREQ2400=" + freqc.ToString();
                string output = await Async(input_chars);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the RF main frequency PASSED\n");
                else
                {
                    configbox.AppendText("ERROR : Set the RF main frequency FAILED\n");
                    freq.SelectedIndex = -1;
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                System.Windows.MessageBox.Show("Make sure that you login first !!!");
                freq.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// freq1400 starts at 28: index 0 sends 28 and index 8 sends 36.
        /// </summary>
        private async void freq1400_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (init_process_en == true)
                return;
            if (connect_success)
            {
                int freqc = freq1400.SelectedIndex + 28;


                string input_chars = "AT+MWFREQ2400=" + freqc.ToString();
                string output = await Async(input_chars);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the RF main frequency PASSED\n");
                else
                {
                    configbox.AppendText("ERROR : Set the RF main frequency FAILED\n");
                    freq1400.SelectedIndex = -1;
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                System.Windows.MessageBox.Show("Make sure that you login first !!!");
                freq1400.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// freq_Copy uses the same +1 offset as freq; checkbox1 decides which of the two is
        /// enabled.
        /// </summary>
        private async void freq2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (init_process_en == true)
                return;
            if (connect_success)
            {
                int freqc = freq_Copy.SelectedIndex + 1;


                string input_chars = "AT+MWFREQ2400=" + freqc.ToString();
                string output = await Async(input_chars);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the 2.3G RF main frequency PASSED\n");
                else
                {
                    configbox.AppendText("ERROR : Set the 2.3G RF main frequency FAILED\n");
                    freq_Copy.SelectedIndex = -1;
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                System.Windows.MessageBox.Show("Make sure that you login first !!!");
                freq_Copy.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// The index is sent with AT+MWVMODE. The TX init sends 0 and the RX init sends 1 to the
        /// same command, and the loop selects rxtx from the VMODE reply.
        /// </summary>
        private async void rxtx_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (init_process_en == true)
                return;
            if (connect_success)
            {
                int rxtxc = rxtx.SelectedIndex;
                string input_chars = "AT+MWVMODE=" + rxtxc.ToString();
                string output = await Async(input_chars);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the RF rx_tx mode PASSED\n");
                else
                {
                    configbox.AppendText("ERROR : Set the RF rx_tx mode FAILED\n");
                    rxtx.SelectedIndex = -1;
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                System.Windows.MessageBox.Show("Make sure that you login first !!!");
                rxtx.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// The index is sent with AT+MWMDEG. The status loop shows reply lines containing Degree in
        /// rf_tblk_5 but does not select anything in this list.
        /// </summary>
        private async void MESH_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (init_process_en == true)
                return;
            if (connect_success)
            {
                int MESHC = MESH.SelectedIndex;
                string input_chars = "AT+MWMDEG=" + MESHC.ToString();
                string output = await Async(input_chars);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the RF Degree of Mesh Path Agility PASSED\n");
                else
                {
                    configbox.AppendText("ERROR : Set the RF Degree of Mesh Path Agility FAILED\n");
                    MESH.SelectedIndex = -1;
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                System.Windows.MessageBox.Show("Make sure that you login first !!!");
                MESH.SelectedIndex = -1;
            }

        }

        /// <summary>
        /// The index is sent unchanged with AT+MCBR2 and read back into baud from the CBR2 reply.
        /// </summary>
        private async void baud_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (init_process_en == true)
                return;
            if (connect_success)
            {
                int ret_baud_to_set = baud.SelectedIndex;
                string input_chars = "AT+MCBR2=" + ret_baud_to_set.ToString();
                string output = await Async(input_chars);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the serial baud rate PASSED\n");
                else
                {
                    configbox.AppendText("ERROR : Set the serial baud rate FAILED\n");
                    baud.SelectedIndex = -1;
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                System.Windows.MessageBox.Show("Make sure that you login first !!!");
                baud.SelectedIndex = -1;
            }
        }

        //2016-12-30
        private async void baud2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Second port's baud rate, sent after the leading 0 argument of AT+MUSBBR. The loop
            // shows the AT+MUSBBR reply in serialbox_2 but never selects baud2 from it.
            if (init_process_en == true)
                return;
            if (connect_success)
            {
                int ret_baud_to_set = baud2.SelectedIndex;
                string input_chars = "AT+MUSBBR=0," + ret_baud_to_set.ToString();
                string output = await Async(input_chars);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the serial baud2 rate PASSED\n");
                else
                {
                    configbox.AppendText("ERROR : Set the serial baud2 rate FAILED\n");
                    baud2.SelectedIndex = -1;
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                System.Windows.MessageBox.Show("Make sure that you login first !!!");
                baud2.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// The index is sent with AT+MCDM2 and read back into data_mode from the CDM2 reply.
        /// </summary>
        private async void data_mode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (init_process_en == true)
                return;
            if (connect_success)
            {
                int mode = data_mode.SelectedIndex;

                string input_chars = "AT+MCDM2=" + mode.ToString();
                string output = await Async(input_chars);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the RF TX rate PASSED\n");
                else
                {
                    configbox.AppendText("ERROR : Set the RF TX rate FAILED\n");
                    data_mode.SelectedIndex = -1;
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                System.Windows.MessageBox.Show("Make sure that you login first !!!");
                data_mode.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// Maps index 0, 1 and 2 to device values 0, 2 and 3; any other index is sent as is. The
        /// loop reverses this with Array.IndexOf over {0, 2, 3}, so a reported 3 selects index 2,
        /// and a reported 1 gives -1 and clears the list.
        /// </summary>
        private async void data_format_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (init_process_en == true)
                return;
            if (connect_success)
            {
                int ret_cdl_to_set = data_format.SelectedIndex;
                if (ret_cdl_to_set == 0)
                    ret_cdl_to_set = 0;
                else if (ret_cdl_to_set == 1)
                    ret_cdl_to_set = 2;
                else if (ret_cdl_to_set == 2)
                    ret_cdl_to_set = 3;

                string input_chars = "AT+MCDF2=" + ret_cdl_to_set.ToString();
                string output = await Async(input_chars);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the serial data format PASSED\n");
                else
                {
                    configbox.AppendText("ERROR : Set the serial data format FAILED\n");
                    data_format.SelectedIndex = -1;
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                System.Windows.MessageBox.Show("Make sure that you login first !!!");
                data_format.SelectedIndex = -1;
            }
        }

        //2016-12-30
        private async void data_format2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // For the second port, each branch keeps the index, so 0, 1 and 2 are sent unchanged
            // after the leading 0 argument of AT+MUSBDF.
            if (init_process_en == true)
                return;
            if (connect_success)
            {
                int ret_cdl_to_set = data_format2.SelectedIndex;
                if (ret_cdl_to_set == 0)
                    ret_cdl_to_set = 0;
                else if (ret_cdl_to_set == 1)
                    ret_cdl_to_set = 1;
                else if (ret_cdl_to_set == 2)
                    ret_cdl_to_set = 2;

                string input_chars = "AT+MUSBDF=0," + ret_cdl_to_set.ToString();
                string output = await Async(input_chars);
                if (Regex.IsMatch(output, "OK") == true)
                    configbox.AppendText("OK : Set the serial data format PASSED\n");
                else
                {
                    configbox.AppendText("ERROR : Set the serial data format FAILED\n");
                    data_format2.SelectedIndex = -1;
                }
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                System.Windows.MessageBox.Show("Make sure that you login first !!!");
                data_format2.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// Writes a complete fixed configuration as one long command sequence, saves it and
        /// restarts the program. Only the reply to the final AT&amp;W is tested; the earlier
        /// replies are overwritten without being read. init_process_en stays true and both tab
        /// controls stay disabled until the restart, so no list handler can send a command during
        /// the sequence.
        /// </summary>
        private async void pddl_tx_init_Click(object sender, RoutedEventArgs e)
        {
            configbox.AppendText("Initialization in TX mode....\n");
            init_process_en = true;
            tabControl.IsEnabled = false;
			tabControl1.IsEnabled = false;
            onstate_tblk.Text = "IN CATION : INIT TX Process Begin ......";
            string output = null;
            //AT command flow....
            output = await Async("AT+MNLAN=lan,EDIT,0,192.168.55.1,255.255.255.0,192.168.55.1");
            output = await Async("AT+MNLANDHCP=lan,1,192.168.55.100,150,720");
            output = await Async("AT+MNWAN=1");
            output = await Async("AT+MWBAND=1");
            // real_mimo comes from the status loop, so it is false unless the loop has already had
            // an OK reply to AT+MWMIMO. It picks the AT+MWFREQ value here and, further down,
            // whether AT+MWMIMO=1 or AT+MWRXDIV=0 is sent.
            if (real_mimo == true)
            {
                output = await Async("AT+MWFREQ=4");
            }
            else
            {
                output = await Async("AT+MWFREQ=76");
            }
            // Once read back by the loop, channel 36 shows as index 35 in freq and freq_Copy and
            // as index 8 in freq1400.
            output = await Async("AT+MWFREQ2400=36");
            // Power 30 reads back as power index 23.
            output = await Async("AT+MWTXPOWER=30");
            output = await Async("AT+MWEXTADDR=1");
            output = await Async("AT+MWMCASTRT=0");
            // 30000 reads back as dist index 29.
            output = await Async("AT+MWDISTANCE=30000");
            //activate RX diversity
            if (real_mimo == true)
            {
                output = await Async("AT+MWMIMO=1");
            }
            else
            {
                output = await Async("AT+MWRXDIV=0");
            }
            // AT+MWMIMO=1,1 is sent in both cases, after the branch above.
            output = await Async("AT+MWMIMO=1,1");
            // The TX sequence sends 0 here; pddl_rx_init_Click sends 1 to the same command.
            output = await Async("AT+MWVMODE=0");
            output = await Async("AT+MWVRATE=7");
            output = await Async("AT+MWNETWORKID=HELLO");
            output = await Async("AT+MWMESHID=HELLO");
            output = await Async("AT+MWVENCRYPT=1,1234567890");
            //-----2016-12-30
            output = await Async("AT+MWMDEG=1");
            output = await Async("AT+MWEMINF=0");
            output = await Async("AT+MCPS2=1");
            output = await Async("AT+MCBR2=13");
            output = await Async("AT+MCDF2=0");
            output = await Async("AT+MCDM2=0");
            output = await Async("AT+MCCT2=24");
            output = await Async("AT+MCMPS2=256");
            output = await Async("AT+MCNCDI2=0");
            output = await Async("AT+MCMTC2=0");
            output = await Async("AT+MCIPM2=3");
            output = await Async("AT+MCUPP2=192.168.55.2,20002,20002,10");
            output = await Async("AT+MUSBPS=0,1");
            output = await Async("AT+MUSBBR=0,13");
            output = await Async("AT+MUSBDF=0,0");
            output = await Async("AT+MUSBFC=0,0");
            output = await Async("AT+MUSBDM=0,0");
            output = await Async("AT+MUSBCT=0,24");
            output = await Async("AT+MUSBMPS=0,256");
            output = await Async("AT+MUSBNCDI=0,0");
            output = await Async("AT+MUSBMTC=0,0");
            output = await Async("AT+MUSBIPM=0,3");
            output = await Async("AT+MUSBUPP=0,192.168.55.2,20003,20003,10");
            output = await Async("AT+MSMNAME=123");
            output = await Async("AT+MSCNTO=0");
            output = await Async("AT+MSSERVICE=0,0");
            output = await Async("AT+MSSERVICE=2,0,22");
            output = await Async("AT+MSWEBUI=3");
            output = await Async("AT+MADISS=1,11152");
            //save .....
            output = await Async("AT&W");

            // OK in the save reply is the only success test for the whole sequence.
            if (Regex.IsMatch(output, "OK") == true)
                System.Windows.MessageBox.Show("INIT device is OK !!!!!  Now it will restart again.");
            else
                System.Windows.MessageBox.Show("ERROR : INIT device FAILED , the device did not save !!!!!  Now it will restart again.");
            // The restart follows either way, since init_process_en and the disabled tabs are
            // never undone in this instance.
            System.Windows.Forms.Application.Restart();
            System.Windows.Application.Current.Shutdown();
            return;       
        }

        /// <summary>
        /// RX counterpart of pddl_tx_init_Click, with the same order, the same test of the final
        /// AT&amp;W only, and the same restart. It differs in the device's own LAN address, in
        /// AT+MWVMODE=1, and in the peer address of the two UDP target commands, which here is the
        /// address the TX sequence gives its own device.
        /// </summary>
        private async void pddl_rx_init_Click(object sender, RoutedEventArgs e)
        {
            configbox.AppendText("Initialization in RX mode....\n");
            init_process_en = true;
            tabControl.IsEnabled = false;
			tabControl1.IsEnabled = false;
            onstate_tblk.Text = "IN CATION : INIT RX Process Begin ......";
            string output = null;
            //AT command flow....
            output = await Async("AT+MNLAN=lan,EDIT,0,192.168.55.2,255.255.255.0,192.168.55.1");
            output = await Async("AT+MNLANDHCP=lan,1,192.168.55.100,150,720");
            output = await Async("AT+MNWAN=1");
            output = await Async("AT+MWBAND=1");
            if (real_mimo == true)
            {
                output = await Async("AT+MWFREQ=4");
            }
            else
            {
                output = await Async("AT+MWFREQ=76");
            }
            output = await Async("AT+MWFREQ2400=36");
            output = await Async("AT+MWTXPOWER=30");
            output = await Async("AT+MWEXTADDR=1");
            output = await Async("AT+MWMCASTRT=0");
            output = await Async("AT+MWDISTANCE=30000"); 
            //activate RX diversity
            if (real_mimo == true)
            {
                output = await Async("AT+MWMIMO=1");
            }
            else
            {
                output = await Async("AT+MWRXDIV=0");
            }
            output = await Async("AT+MWMIMO=1,1");
            // Mode 1 here against 0 in the TX sequence; rxtx reads it back as index 1.
            output = await Async("AT+MWVMODE=1");
            output = await Async("AT+MWVRATE=7");
            output = await Async("AT+MWNETWORKID=HELLO");
            output = await Async("AT+MWMESHID=HELLO");
            output = await Async("AT+MWVENCRYPT=1,1234567890");
            //-----2016-12-30
            output = await Async("AT+MWMDEG=1");
            output = await Async("AT+MWEMINF=0");
            output = await Async("AT+MCPS2=1");
            output = await Async("AT+MCBR2=13");
            output = await Async("AT+MCDF2=0");
            output = await Async("AT+MCDM2=0");
            output = await Async("AT+MCCT2=24");
            output = await Async("AT+MCMPS2=256");
            output = await Async("AT+MCNCDI2=0");
            output = await Async("AT+MCMTC2=0");
            output = await Async("AT+MCIPM2=3");
            output = await Async("AT+MCUPP2=192.168.55.1,20002,20002,10");
            output = await Async("AT+MUSBPS=0,1");
            output = await Async("AT+MUSBBR=0,13");
            output = await Async("AT+MUSBDF=0,0");
            output = await Async("AT+MUSBFC=0,0");
            output = await Async("AT+MUSBDM=0,0");
            output = await Async("AT+MUSBCT=0,24");
            output = await Async("AT+MUSBMPS=0,256");
            output = await Async("AT+MUSBNCDI=0,0");
            output = await Async("AT+MUSBMTC=0,0");
            output = await Async("AT+MUSBIPM=0,3");
            output = await Async("AT+MUSBUPP=0,192.168.55.1,20003,20003,10");
            output = await Async("AT+MSMNAME=123");
            output = await Async("AT+MSCNTO=0");
            output = await Async("AT+MSSERVICE=0,0");
            output = await Async("AT+MSSERVICE=2,0,22");
            output = await Async("AT+MSWEBUI=3");
            output = await Async("AT+MADISS=1,11152");
            //save .....
            output = await Async("AT&W");

            if (Regex.IsMatch(output, "OK") == true)
                System.Windows.MessageBox.Show("INIT device is OK !!!!!  Now it will restart again.");
            else
                System.Windows.MessageBox.Show("ERROR : INIT device FAILED , the device did not save !!!!!  Now it will restart again.");
            System.Windows.Forms.Application.Restart();
            System.Windows.Application.Current.Shutdown();
            return;
        }

        /// <summary>
        /// Logs in over the client created by the connect handler, using the fixed user name and
        /// key. Each Should().Be(true) throws when its value is false, so a dropped connection or a
        /// rejected login ends in the catch, and so does a null pddl_client. Both flags are set
        /// together: success unlocks the handlers and keeps the polling loop alive, and failure
        /// clears both.
        /// </summary>
        public async Task<string> Async_login(string address)
        {
            try
            {
                (pddl_client.IsConnected).Should().Be(true);
                (await pddl_client.TryLoginAsync(user_name, user_key, TimeoutMs)).Should().Be(true);
                // From here on every handler may send commands, and the connect handler starts
                // auto_status_ctl.
                connect_success = true;
                auto_status_enabled = true;
                return "\nLogin in success\n";
            }
            catch (Exception ex)
            {                
                System.Windows.MessageBox.Show("Login system failed , please log again !!!");
                connect_success = false;
                auto_status_enabled = false;
                return "\nLogin faled\n" + ex.Message;
            }
        }
        /// <summary>
        /// Sends one command line and reads until the &gt; prompt or TimeoutMs, holding
        /// pddl_client_lock the whole time. It never throws for a failed exchange; it returns error
        /// text instead, which callers treat like any reply without OK. The lock is released in
        /// finally, so a failure cannot leave later commands waiting forever.
        /// </summary>
        public async Task<string> Async(string command)
        {
            string str = null;
            //one command and its reply at a time on the shared client
            await pddl_client_lock.WaitAsync();
            try
            {
                await pddl_client.WriteLine(command);
                // The returned text can include the prompt character, and the status loop drops
                // any line containing > for that reason.
                str = await pddl_client.TerminatedReadAsync(">", TimeSpan.FromMilliseconds(TimeoutMs));
            }
            catch (Exception ex)
            {
                // This text is never empty, so the status loop's empty-reply checks do not catch a
                // failed exchange; they fire only when a read returns nothing at all.
                str = "Cmd response error , help check what has happened .....\n" + ex.Message;
            }
            finally
            {
                pddl_client_lock.Release();
            }
            return str;
        }
        //更新连接状态
        private void Async_lookup_netconnect()
        {
            // Reads the client's connected state once. The connect handlers call it right after
            // login, so the label shows the state at that moment.
            if (pddl_client.IsConnected == true)
                onstate_tblk.Text = "On line state , please config with your need , thanks .....";
            else
                onstate_tblk.Text = "Error , net connect broken ....";
        }
        /// <summary>
        /// Polls the device while auto_status_enabled is true and writes the replies into the
        /// status boxes: RF status and metrics, diversity or MIMO, distance, LAN, and both serial
        /// ports. On the first pass only, it also reads the settings back into the lists three
        /// times, with init_process_en set so that nothing is sent back. Passes run back to back;
        /// each await frees the UI thread, and pddl_client_lock slots user commands in between the
        /// loop's own. An empty reply to any group restarts the program.
        /// </summary>
        private async void auto_status_ctl()
        {
            string output1_1 = null;
            // Lines matching the first three patterns are dropped before parsing: lines containing
            // AT+, lines containing Compatibility, and lines containing the > prompt.
            string RegexStr0_1 = @"AT\+";
            string RegexStr0_2 = @"Compatibility";
            string RegexStr0_3 = ">";
            string RegexStr0_4 = @"Operation.+Slave";
            string RegexStr0_5 = @"Operation.+Master";
            string RegexStr1_6 = @"Operation.+Repeater";
            //2016-12-28
            string RegexStr1_7 = @"Operation.+Mesh";
            // Set at the top of each pass from the previous pass's detection result, and used only
            // once rxdiv_answered or mimo_answered is true.
            string RegexStr0_6 = null;
            string RegexStr1_1 = @":";
            string RegexStr1_2 = @"\n";
            string RegexStr2_1 = @":";
            string RegexStr2_2 = @"\n";
            // Record which of AT+MWRXDIV and AT+MWMIMO answered OK. Until one does, both are asked
            // on each pass; if both are true, rxdiv is used.
            bool rxdiv_answered = false;
            bool mimo_answered = false;
            // Set true at the end of every pass and cleared by any metric line, so it reads true
            // only for a pass that found none.
            bool rf_connect_broken = true;
            bool rf_no_response_happened = false;
            // Counts the settings read-back below. It starts at 3 and is never refilled, so the
            // read-back runs three times in a row on the first pass and never again.
            int init_disp_time = 3;
            // The settings tab opens at once; tabControl1 opens only at the end of the first pass.
            tabControl.IsEnabled = true;
            while (auto_status_enabled == true)
            {

                if (rxdiv_answered == true)
                {
                    RegexStr0_6 = @"MWRXDIV:.+1.+-";
                }
                else if (mimo_answered == true)
                {
                    RegexStr0_6 = @"MIMO:.+1.+-";
                }
                // The four replies are joined into one text and then parsed line by line.
                string output1 = await Async("AT+MWSTATUS");
                //-----2017-05-3
                output1 += await Async("AT+MWMDEG");
                output1 += await Async("AT+MWEMINF");
                //------------
                output1 += await Async("AT+MWCRATE");
                // An empty joined text means none of the four commands returned anything, and the
                // program restarts rather than go on with no state.
                if (output1.Length == 0)  //2016-07-22 
                {
                    System.Windows.MessageBox.Show("Error , System with no response -- RFSTATUS1 !!!");
                    System.Windows.Forms.Application.Restart();
                    System.Windows.Application.Current.Shutdown();
                    return;
                }
                // A reply without Network marks the RF side as not responding. The metric labels
                // then keep their last values instead of being reset to placeholders below.
                if (Regex.IsMatch(output1, "Network") == false) //2016-07-24
                {
                    rf_no_response_happened = true;
                }
                else
                {
                    rf_no_response_happened = false;
                }
                // RegexStr1_2 splits on newline characters only, so any carriage return stays at
                // the end of its line.
                Regex spl_regex = new Regex(RegexStr1_2);
                String[] str_1 = spl_regex.Split(output1);
                output1 = null;
                foreach (string str in str_1)
                {
                    if (false == Regex.IsMatch(str, RegexStr0_1))
                    {
                        if (false == Regex.IsMatch(str, RegexStr0_2))
                        {
                            if (false == Regex.IsMatch(str, RegexStr0_3))
                            {
                                // The mode label is set by any line naming Operation with Slave,
                                // Master, Repeater or Mesh. A pass with no such line leaves the
                                // previous label.
                                if (Regex.IsMatch(str, RegexStr0_4))
                                {
                                    rxtx_tblk.Text = "  RX MODE  ";
                                }
                                else if (Regex.IsMatch(str, RegexStr0_5))
                                {
                                    rxtx_tblk.Text = "  TX MODE  ";
                                }
                                else if (Regex.IsMatch(str, RegexStr1_6))
                                {
                                    rxtx_tblk.Text = "  AD-HOC MODE  ";
                                }
                                //2016-12-28
                                else if (Regex.IsMatch(str, RegexStr1_7))
                                {
                                    rxtx_tblk.Text = "  MESH MODE  ";
                                }

                                // Each metric line goes to its own text block and marks the RF
                                // link as alive for this pass.
                                if (Regex.IsMatch(str, "SNR") == true)
                                {
                                    rf_tblk_1.Text = str;
                                    rf_connect_broken = false;
                                }
                                //大写EMI
                                if (Regex.IsMatch(str, "EMI") == true)
                                {
                                    rf_tblk_4.Text = str;
                                    rf_connect_broken = false;
                                }
                                if (Regex.IsMatch(str, "Degree") == true)
                                {
                                    rf_tblk_5.Text = str;
                                    rf_connect_broken = false;
                                }
                                //---17-5-3
                                if (Regex.IsMatch(str, "Ceiling") == true)
                                {
                                    rf_tblk_6.Text = str;
                                    rf_connect_broken = false;
                                }
                                // RSSI and Noise Floor exclude each other: a line containing both
                                // goes only to rf_tblk_2.
                                if (Regex.IsMatch(str, "RSSI") == true)
                                {
                                    rf_tblk_2.Text = str;
                                    rf_connect_broken = false;
                                }
                                else if (Regex.IsMatch(str, "Noise Floor") == true) //2016-12-28
                                {
                                    rf_tblk_3.Text = str;
                                    rf_connect_broken = false;
                                }
                                // A line is collected for rfbox unless it contains one of these
                                // strings. The SNR, RSSI and Noise Floor tests need a preceding o,
                                // so a line such as SNR: 20 is kept in rfbox and also shown in
                                // rf_tblk_1.
                                if ((Regex.IsMatch(str, "oSNR") == false) && (Regex.IsMatch(str, "EMI") == false)
                                    && (Regex.IsMatch(str, "Ceiling") == false) && (Regex.IsMatch(str, "Frequency") == false)
                                    && (Regex.IsMatch(str, "Degree") == false) && (Regex.IsMatch(str, "oRSSI") == false)
                                    && (Regex.IsMatch(str, "oNoise Floor") == false))
                                    output1 = output1 + str + "\n";
                            }
                        }
                    }
                }
                // Placeholders come back only when the device answered with Network but sent no
                // metric line.
                if (rf_connect_broken && !rf_no_response_happened)
                {
                    rf_tblk_1.Text = "RF SNR";
                    rf_tblk_2.Text = "RF RSSI";
                    rf_tblk_3.Text = "RF NOISE";
                    rf_tblk_4.Text = "RF EMI"; //2016-12-28  
                    rf_tblk_5.Text = "RF EMI";
                    rf_tblk_6.Text = "RF AUTO_RATE";
                }
                // Detection phase: both queries are sent, and a reply containing OK marks that
                // feature as answered. Once either flag is true this branch is skipped on every
                // later pass, since only this branch writes the flags.
                if ((rxdiv_answered != true) && (mimo_answered != true))
                {
                    output1_1 = await Async("AT+MWRXDIV");
                    if (output1_1.Length == 0)  //2016-07-22 
                    {
                        System.Windows.MessageBox.Show("Error , System with no response  -- RFSTATUS2 !!!");
                        System.Windows.Forms.Application.Restart();
                        System.Windows.Application.Current.Shutdown();
                        return;
                    }
                    if (Regex.IsMatch(output1_1, "OK") == true)
                    {
                        rxdiv_answered = true;
                    }
                    else
                    {
                        rxdiv_answered = false; //2016-12-28
                    }
                    output1_1 = await Async("AT+MWMIMO");
                    if (output1_1.Length == 0)  //2016-07-22 
                    {
                        System.Windows.MessageBox.Show("Error , System with no response  -- RFSTATUS3 !!!");
                        System.Windows.Forms.Application.Restart();
                        System.Windows.Application.Current.Shutdown();
                        return;
                    }
                    if (Regex.IsMatch(output1_1, "OK") == true)
                    {
                        mimo_answered = true;
                    }
                    else
                    {
                        mimo_answered = false; //2016-12-28
                    }
                }
                else
                {
                    // Monitoring phase: only the detected command is sent, and its reply is tested
                    // with RegexStr0_6 from the top of this pass. A match appends MIMO ON to the
                    // rfbox text, and anything else appends MIMO OK.
                    if (rxdiv_answered == true)
                    {
                        output1_1 = await Async("AT+MWRXDIV");
                    }
                    else if (mimo_answered == true)
                    {
                        output1_1 = await Async("AT+MWMIMO");
                    }
                    if (output1_1.Length == 0)  //2016-07-22 
                    {
                        System.Windows.MessageBox.Show("Error , System with no response  -- RFSTATUS4 !!!");
                        System.Windows.Forms.Application.Restart();
                        System.Windows.Application.Current.Shutdown();
                        return;
                    }
                    if (Regex.IsMatch(output1_1, RegexStr0_6) == true) //2016-12-28
                    {
                        output1 = output1 + "MIMO ON\n";
                    }
                    else
                    {
                        output1 = output1 + "MIMO OK\n";
                    }
                }
                // Published for the init handlers and for the button choice at the end of this
                // pass.
                real_mimo = mimo_answered;
                // Only the line containing MWDISTANCE: is taken from this reply, and it is
                // appended without a trailing newline.
                output1_1 = await Async("AT+MWDISTANCE");
                str_1 = spl_regex.Split(output1_1);
                foreach (string str in str_1)
                {
                    if (Regex.IsMatch(str, "MWDISTANCE:") == true)
                        output1 = output1 + str;
                }
                rfbox.Text = output1;
                // Reset here so the next pass must see a metric line again to count as alive.
                rf_connect_broken = true;

                //---- 系统3状态，系统log-in数据状态 ------ 
                string output2 = await Async("AT+MNLAN");
                // The LAN reply is tested for emptiness on its own; the restart message names LAN
                // so the failing group can be told apart.
                if (output2.Length == 0)  //2016-07-22 
                {
                    System.Windows.MessageBox.Show("Error , System with no response  -- LANSTATUS !!!");
                    System.Windows.Forms.Application.Restart();
                    System.Windows.Application.Current.Shutdown();
                    return;
                }
                spl_regex = new Regex(RegexStr1_2);
                str_1 = spl_regex.Split(output2);
                output2 = null;
                foreach (string str in str_1)
                {
                    // Only lines with a colon are kept for lanbox; a line without one, such as a
                    // bare command text, is dropped.
                    if (Regex.IsMatch(str, RegexStr1_1) == true)
                    {
                        output2 = output2 + str + "\n";
                    }
                }
                lanbox.Text = output2;

                //--- 状态机4 ： 串口数据系统 --- 
                string output3 = await Async("AT+MCPS2");
                // Eight first-port queries are joined, then split and filtered like the LAN reply.
                output3 = output3 + await Async("AT+MCBR2");
                output3 = output3 + await Async("AT+MCDF2");
                output3 = output3 + await Async("AT+MCCT2");
                output3 = output3 + await Async("AT+MCMPS2");
                output3 = output3 + await Async("AT+MCIPM2");
                output3 = output3 + await Async("AT+MCUPP2");
                output3 = output3 + await Async("AT+MCUPMM2");
                // Length 0 requires every one of the eight replies to be empty.
                if (output3.Length == 0)
                {
                    System.Windows.MessageBox.Show("Error , System with no response  -- RSSTATUS !!!");
                    System.Windows.Forms.Application.Restart();
                    System.Windows.Application.Current.Shutdown();
                    return;
                }
                spl_regex = new Regex(RegexStr2_2);
                str_1 = spl_regex.Split(output3);
                output3 = null;
                foreach (string str in str_1)
                {
                    // The serial mode label comes from an IPM2 line: 3 shows UDP point to point
                    // and 0 shows TCP Client. Any other value, such as the multipoint mode 5,
                    // leaves the previous label.
                    if (Regex.IsMatch(str, "IPM2:\\s+3\\s+") == true)
                    {
                        serial_tblk.Text = "  Serial mode : UDP point to point  ";
                    }
                    else if (Regex.IsMatch(str, "IPM2:\\s+0\\s+") == true)
                    {
                        serial_tblk.Text = "  Serial mode : TCP Client  ";
                    }
                    if (Regex.IsMatch(str, RegexStr2_1) == true)
                    {
                        output3 = output3 + str + "\n";
                    }
                }
                serialbox.Text = output3;

                //2016-12-30**************1*********
                string output3_1 = await Async("AT+MUSBPS");
                // The same eight-query group for the second port, using the AT+MUSB forms without
                // arguments.
                output3_1 = output3_1 + await Async("AT+MUSBBR");
                output3_1 = output3_1 + await Async("AT+MUSBDF");
                output3_1 = output3_1 + await Async("AT+MUSBCT");
                output3_1 = output3_1 + await Async("AT+MUSBMPS");
                output3_1 = output3_1 + await Async("AT+MUSBIPM");
                output3_1 = output3_1 + await Async("AT+MUSBUPP");
                output3_1 = output3_1 + await Async("AT+MUSBUPMM");
                if (output3_1.Length == 0)
                {
                    System.Windows.MessageBox.Show("Error , System with no response  -- RSSTATUS !!!");
                    System.Windows.Forms.Application.Restart();
                    System.Windows.Application.Current.Shutdown();
                    return;
                }
                spl_regex = new Regex(RegexStr2_2);
                str_1 = spl_regex.Split(output3_1);
                output3_1 = null;
                foreach (string str in str_1)
                {
                    // The same IPM2 test runs on the second port's replies and writes the same
                    // serial_tblk label.
                    if (Regex.IsMatch(str, "IPM2:\\s+3\\s+") == true)
                    {
                        serial_tblk.Text = "  Serial mode : UDP point to point  ";
                    }
                    else if (Regex.IsMatch(str, "IPM2:\\s+0\\s+") == true)
                    {
                        serial_tblk.Text = "  Serial mode : TCP Client  ";
                    }
                    if (Regex.IsMatch(str, RegexStr2_1) == true)
                    {
                        output3_1 = output3_1 + str + "\n";
                    }
                }
                serialbox_2.Text = output3_1;
                //2016-12-30**********2***********

                //-- 配合初始化模式的的记录增加 --
                //-- 状态机2 ： 机器射频参数状态查询 -- 
                while (init_disp_time > 0)
                {
                    // Decremented first, so the count printed on a failure is the number of
                    // read-backs still to come: 2, 1 or 0.
                    init_disp_time--;
                    string output_1 = null;
                    string output_11 = null;
                    string output_21 = null;
                    string output_2 = null;
                    string output_3 = null;
                    string output_4 = null;
                    string output_5 = null;
                    string output_6 = null;
                    string output_7 = null;
                    string output_8 = null;
                    string output_81 = null;
                    string output_9 = null;

                    try
                    {
                        // Each setting is read with its own query. The patterns below take the
                        // first number after the colon on the matching line.
                        output_1 = await Async("AT+MWVRATE");
                        output_11 = await Async("AT+MWMCASTRT");
                        output_21 = await Async("AT+MWEXTADDR");
                        output_2 = await Async("AT+MWTXPOWER");
                        output_3 = await Async("AT+MWBAND");
                        output_4 = await Async("AT+MWDISTANCE");
                        output_5 = await Async("AT+MWFREQ2400");
                        output_6 = await Async("AT+MWVMODE");
                        output_7 = await Async("AT+MCBR2");
                        output_8 = await Async("AT+MCDF2");
                        output_81 = await Async("AT+MCDM2");
                        if (rxdiv_answered == true)
                        {
                            output_9 = await Async("AT+MWRXDIV1");
                        }
                        else if (mimo_answered == true)
                        {
                            output_9 = await Async("AT+MWMIMO");
                        }
                        Match mc1 = Regex.Match(output_1, @"Rate.*:[\s]*(?<key1>\d+)\s*");
                        Match mc11 = Regex.Match(output_11, @"MWMCASTRT.*:[\s]*(?<key11>\d+)\s*");
                        Match mc21 = Regex.Match(output_21, @"MWEXTADDR.*:[\s]*(?<key21>\d+)\s*");
                        Match mc2 = Regex.Match(output_2, @"POWER.*:[\s]*(?<key2>\d+)\s*");
                        Match mc3 = Regex.Match(output_3, @"bandwidth.*:[\s]*(?<key3>\d+)\s*");
                        Match mc4 = Regex.Match(output_4, @"DISTANCE.*:[\s]*(?<key4>\d+)\s*");
                        Match mc5 = Regex.Match(output_5, @"MWFREQ[\d|\w|\s]*:[\s]*(?<key5>\d+)\s*"); //2016-12-28
                        Match mc6 = Regex.Match(output_6, @"VMODE.*:[\s]*(?<key6>\d+)\s*");
                        Match mc7 = Regex.Match(output_7, @"CBR2.*:[\s]*(?<key7>\d+)\s*");
                        Match mc8 = Regex.Match(output_8, @"CDF2.*:[\s]*(?<key8>\d+)\s*");
                        Match mc81 = Regex.Match(output_81, @"CDM2.*:[\s]*(?<key81>\d+)\s*");
                        Match mc9 = null;
                        if (rxdiv_answered == true)
                        {
                            mc9 = Regex.Match(output_9, @"MWRXDIV:[\s]*(?<key9>\d+)\s*");
                        }
                        else if (mimo_answered == true)
                        {
                            mc9 = Regex.Match(output_9, @"MIMO:[\s]*(?<key9>\d+)\s*");
                        }
                        // init_process_en is raised so that setting each SelectedIndex does not
                        // make its handler send the value back to the device.
                        init_process_en = true;
                        // Convert.ToInt32 throws on an empty group, which happens when a pattern
                        // found no match. The remaining assignments are then skipped and the catch
                        // logs the message.
                        txrate.SelectedIndex = Convert.ToInt32(mc1.Groups["key1"].Value);
                        txrate21.SelectedIndex = Convert.ToInt32(mc21.Groups["key21"].Value);
                        // Inverts the power mapping: a reported 30 gives 20 here and index 23, the
                        // item that sends 30.
                        int tmp_power_value = Convert.ToInt32(mc2.Groups["key2"].Value) - 10;
                        power.SelectedIndex = tmp_power_value + 3;
                        channelbw.SelectedIndex = Convert.ToInt32(mc3.Groups["key3"].Value);
                        // All three frequency lists take the same reply. A reported 36 selects
                        // index 35 in freq and freq_Copy and index 8 in freq1400. A channel below
                        // 28 gives freq1400 -1 through Math.Max, which clears it.
                        freq.SelectedIndex = Convert.ToInt32(mc5.Groups["key5"].Value) - 1;
                        freq_Copy.SelectedIndex = Convert.ToInt32(mc5.Groups["key5"].Value) - 1; //2016-12-28 
                        freq1400.SelectedIndex = Math.Max(Convert.ToInt32(mc5.Groups["key5"].Value) - 28, -1);
                        // Integer division: 30000 gives 29, any value from 1000 to 1999 gives 0,
                        // and a value under 1000 gives -1.
                        dist.SelectedIndex = Convert.ToInt32(mc4.Groups["key4"].Value) / 1000 - 1;
                        rxtx.SelectedIndex = Convert.ToInt32(mc6.Groups["key6"].Value);
                        baud.SelectedIndex = Convert.ToInt32(mc7.Groups["key7"].Value);
                        // A reported 0, 2 or 3 selects index 0, 1 or 2; any other value gives -1
                        // and clears data_format.
                        data_format.SelectedIndex = Array.IndexOf(new int[] { 0, 2, 3 }, Convert.ToInt32(mc8.Groups["key8"].Value));
                        data_mode.SelectedIndex = Convert.ToInt32(mc81.Groups["key81"].Value);
                        init_process_en = false;
                        mc9 = null;
                    }
                    catch (Exception ex)
                    {
                        // The catch also lowers init_process_en, which would otherwise stay set
                        // and silence every list handler.
                        configbox.AppendText(ex.Message+" in time -- "+init_disp_time);  //2016-12-28
                        init_process_en = false;
                    }
                    output_1 = null;
                    output_11 = null;
                    output_21 = null;
                    output_2 = null;
                    output_3 = null;
                    output_4 = null;
                    output_5 = null;
                    output_6 = null;
                    output_7 = null;
                    output_8 = null;
                    output_81 = null;
                    output_9 = null;
                }
                // Enabled at the end of every pass; the first time is right after the three
                // read-backs.
                tabControl1.IsEnabled = true;
                // With MIMO detected, button5 and button6 are usable and button3 and button4 are
                // not; otherwise the reverse. This runs on every pass, so the buttons follow
                // real_mimo.
                if (true == real_mimo)
                {
                    button3.IsEnabled = false;
                    button4.IsEnabled = false;
                    button5.IsEnabled = true;
                    button6.IsEnabled = true;
                }
                else
                {
                    button3.IsEnabled = true;
                    button4.IsEnabled = true;
                    button5.IsEnabled = false;
                    button6.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Turns auto rate off by sending AT+MWCRATE=0 and then saves with AT&amp;W. It goes ahead
        /// only when a login exists and configbox already holds text. AUTO_RATE_SelectionChanged
        /// sends the same command with a leading 1 and a rate index.
        /// </summary>
        private async void AUTORATEOFF_Click(object sender, RoutedEventArgs e)
        {
            string config_text = configbox.Text;
            bool config_text_exist = false;
            
            if (config_text.Length > 0)
            {
                config_text_exist = true;
            }
            else
            {
                if (config_text.Length != 0)
                    System.Windows.MessageBox.Show("Make sure that the RF KEY OFF string's length is no less than 3 !!!");
            }
            if (connect_success && config_text_exist)
            {
                string output = null;
                if (config_text_exist)
                {
                    // The reply is judged like every other command: OK anywhere in the text counts
                    // as success.
                    output = await Async("AT+MWCRATE=0");
                    configbox.AppendText("Set RF KEY OFF network id \n");
                    if (Regex.IsMatch(output, "OK") == true)
                        configbox.AppendText("OK : Set the AUTORATE OFF id PASSED\n");
                    else
                        configbox.AppendText("ERROR : Set the AUTORATE OFF id FAILED\n");
                }
                // Saved whether or not the change was accepted, as in the other handlers.
                await Async("AT&W");
                configbox.AppendText("Write the update to system\n");
            }
            else
            {
                if (connect_success == false)
                {
                    System.Windows.MessageBox.Show("Make sure that you login first !!!");
                }
                else
                {
                    configbox.AppendText("Error , please remember to set all correct RF data here \n");
                }
            }
        }  


    }
}
