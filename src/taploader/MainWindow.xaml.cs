/*
 * Keeps a catalog of tape images in MySQL and exports it as a folder archive, from a WPF window.
 * The constructor reads config.cfg into app_config, checks that the four catalog tables exist and
 * fills the game list. Selection handlers then load a game and its tap rows into edit fields, and
 * button handlers write inserts, updates and deletes straight back to MySQL. Export runs through
 * export_entry, either for the selected game or for every game on a BackgroundWorker; it copies
 * tap, idx, image and document files under tape_archivedir and sends images through ImageMagick
 * when that is enabled. During a full export with create_db set to 1, export_entry queues insert
 * rows in two shared lists, which worker_export_all clears before its loop and writes into a fresh
 * SQLite file after it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using System.Security.Cryptography;
using System.Data.SQLite;

# pragma warning disable RECS0018 // Comparison of floating point numbers with equality operator

namespace tapemanager
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Filled by read_config in the constructor and read by the database, export and drop
        /// handlers. After read_config its directory fields end with a backslash, and the path
        /// concatenations further down rely on that. The export buttons and the side-definition
        /// check box change some of its fields while the program runs.
        /// </summary>
        configuration               app_config              =   new configuration();
        /// <summary>
        /// Runs worker_export_all off the UI thread. The single instance is reused for each full
        /// export, so the export buttons are disabled while it runs, because calling RunWorkerAsync
        /// on a busy BackgroundWorker throws.
        /// </summary>
        private BackgroundWorker    worker;

        /// <summary>
        /// Insert rows for the SQLite games and taps tables. export_entry appends to them only when
        /// it is called with export_db 1, and worker_export_all reads them after every game has
        /// been exported. Both methods share them, so worker_export_all clears them at the start of
        /// each full export.
        /// </summary>
        List<game_queries>  query_compilation_games = new List<game_queries>();
        List<tap_queries>   query_compilation_taps  = new List<tap_queries>();

        /// <summary>
        /// The setup order matters. InitializeComponent must come first because read_config sets a
        /// check box, and check_db must pass before db_populate_list queries tables that may not
        /// exist yet. A -1 from check_db means the user declined to create the tables or the schema
        /// clashes, so the application shuts down with exit code -1 and the constructor stops
        /// before the worker is built.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            read_config();
            if (check_db() == -1)
            {
                Application.Current.Shutdown(-1);
                return;
            }
            db_populate_list(gamelistbox);
            // The extra export button appears for valvivel_ocdmode 1 or 2.
            // btn_export_valvivel_Click also sets 2 for the length of one export, and
            // worker_completed sets it back to 1 afterwards.
            if (app_config.valvivel_ocdmode == "1" || app_config.valvivel_ocdmode == "2")
            {
                valvivel_button.Visibility = Visibility.Visible;
            }
            // The worker is created on the UI thread, so its progress and completion events are
            // raised there, which lets worker_progressupdate and worker_completed touch controls
            // directly. Cancellation support is what btn_cancel_Click relies on.
            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_export_all);
            worker.WorkerSupportsCancellation   =   true;
            worker.WorkerReportsProgress        =   true;
            worker.RunWorkerCompleted           +=  new RunWorkerCompletedEventHandler(worker_completed);
            worker.ProgressChanged              +=  new ProgressChangedEventHandler(worker_progressupdate);
        }

        /// <summary>
        /// Appends one line to a text file, creating the file empty first when it is absent. Each
        /// call opens and closes the file, so lines from repeated calls build up in call order.
        /// </summary>
        public void write_txt(string path_textfile, string textline)
        {

            if (!File.Exists(path_textfile))
            {
                File.CreateText(path_textfile).Close();
            }
            using (StreamWriter txtcheck = File.AppendText(path_textfile))
            {
                txtcheck.WriteLine(textline);
            }

        }

        /// <summary>
        /// Copies or converts one asset into the archive and does nothing when the destination
        /// already exists, so repeated calls for the same game are harmless. call_imagick asks for
        /// an ImageMagick conversion, but the request is dropped when ImageMagick is disabled or
        /// when the source is already .jpg and ignore_jpg is 1. skip_cc suppresses only the colour
        /// correction step. A missing source is logged to errorlog.txt in sqlite_dir unless the
        /// path is empty or ends with a backslash, which is exactly what the base directory plus an
        /// empty database column produces.
        /// </summary>
        public void filecopy(string src_file, string dst_dir, string dst_file, bool call_imagick, bool skip_cc)
        {

            // Added workaround for .jpg files. Imagemagick is quite the CPU monster, thus bypass for images that are already .jpg format if configured.

            string extension    =   Path.GetExtension(src_file);

            if (app_config.enable_imagemagick!="1")
            {
                call_imagick = false;
            }

            if (string.Equals(extension, ".jpg", StringComparison.InvariantCultureIgnoreCase) && app_config.ignore_jpg=="1")
            {
                call_imagick = false;
            }

            // Without conversion the file keeps its own format, so the requested extension is
            // swapped for the source's: a request for Front.jpg from cover.png becomes Front.png.
            if (call_imagick == false)
            {
                dst_file = Path.ChangeExtension(dst_file, extension);
            }

            if (File.Exists(src_file))
            {

                // The folder is created only here, so a game folder or its Extras subfolder
                // appears only once a source file actually exists.
                if (!Directory.Exists(dst_dir))
                {
                    Directory.CreateDirectory(dst_dir);
                }

                // Call imagemagick
                if (call_imagick)
                {

                    if (!File.Exists(dst_dir + "\\" + dst_file))
                    {

                        string arguments_magick =   "";
                        // resample stays 0 when resample_dpi is missing or not a number, and 0
                        // leaves out the -resample option further down.
                        int     resample        =   0;

                        // To make the generated files more uniformic, run the resample script to alter dpi to 300 (y/n, default = 1)
                        Int32.TryParse(app_config.resample_dpi, out resample);

                        // First, the source file. We also need to use quotes as Windows paths tend to have white spaces.
                        arguments_magick    =   "\"" + src_file + "\" ";

                        // The following represents kind of a crude color correction for digitized C64 inlays that tends to be rather greyish.
                        // It's experimental.

                        // Regardless of source image quality, apply semi-correction unless it is skipped for this entry.
                        if (app_config.autolevel_correction == "1" && !skip_cc)
                        {
                            // Stretches the image levels to the full range and then applies gamma
                            // 0.8. Entries with skip_cc set in the database reach this point with
                            // skip_cc true and are converted without this step.
                            arguments_magick    +=  "-auto-level -gamma 0.8 ";
                        }

                        // Next, we change the resolution from default to what's defined in config.cfg.
                        // Finally, the destination file.
                        if (resample > 0)
                        {
                            // With resample_dpi 300 and correction on, the argument string reads
                            // "src" -auto-level -gamma 0.8 -units PixelsPerInch -resample 300
                            // "dest". The units option comes before -resample so that the number
                            // is taken as pixels per inch.
                            arguments_magick    +=  "-units PixelsPerInch -resample " + resample + " ";
                        }
                        arguments_magick    +=  "\"" + dst_dir + dst_file + "\"";

                        // Runs the magick executable found through the search path without a
                        // console window and blocks until it exits. The export is therefore serial
                        // and the converted file exists before the next call. The exit code is not
                        // checked.
                        using (Process magick = new Process())
                        {
                            magick.StartInfo.CreateNoWindow     =   true;
                            magick.StartInfo.UseShellExecute    =   false;
                            magick.StartInfo.Arguments          =   arguments_magick;
                            magick.StartInfo.FileName           =   "magick";
                            magick.Start();
                            magick.WaitForExit();
                        }
                    }

                }

                // Call File.Copy to move the files (binaries)
                else if (!File.Exists(dst_dir + "\\" + dst_file))
                { 
                    // Plain copies keep the source bytes unchanged. File.Copy without the
                    // overwrite flag would throw on an existing target, and the existence check
                    // around it prevents that.
                    File.Copy(src_file, dst_dir + "\\" + dst_file);
                }

            }

            else if (src_file != "" && !src_file.EndsWith("\\"))
            {
                // worker_export_all deletes errorlog.txt at the start of every full export, so
                // after such a run the log lists only that run's missing files; single exports
                // append to it without clearing.
                using (StreamWriter errorlog = File.AppendText(app_config.sqlite_dir + "errorlog.txt"))
                {
                    errorlog.WriteLine("File not found : " + src_file);
                }
            }
        }

        /// <summary>
        /// Returns the value of the first line that matches parameter, treated as a
        /// case-insensitive regular expression anywhere in the line. The value is the text between
        /// the first and second '=' with spaces trimmed: the line "resample_dpi = 300" gives "300".
        /// The match is not anchored, so if one key is contained in another, whichever of those
        /// lines comes first wins. Returns null when no line matches; a matching line without '='
        /// makes the indexer throw.
        /// </summary>
        public string read_config_parameter(string[] config_line, string parameter)
        {
            for (int i = 0; i < config_line.Count(); i++)
            {
                if (Regex.IsMatch(config_line[i], parameter, RegexOptions.IgnoreCase))
                {
                    return config_line[i].Split('=')[1].Trim();
                }
            }
            return null;
        }

        /// <summary>
        /// Hashes the whole file as a stream and returns lowercase hex with the dashes that
        /// BitConverter inserts removed, so a SHA-256 result is always 64 characters. A file that
        /// cannot be opened makes File.OpenRead throw.
        /// </summary>
        public string generate_sha256(string file_path)
        {
            using (FileStream stream = File.OpenRead(file_path))
            {
                SHA256 sha = SHA256.Create();
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>
        /// Exports one game, chosen by export_id, into tape_archivedir in two phases. The row loop
        /// copies the game's images and documents and queues every tap in copy_queue. Then one of
        /// three naming schemes, chosen by define_sides and the tape numbers seen, gives each tap
        /// its file name and copies it together with its idx file and cassette scan. With export_db
        /// 1 it also appends one games row, plus one taps row per exported tap, to the shared lists
        /// for worker_export_all. Nothing is written back to MySQL.
        /// </summary>
        public void export_entry(int export_id, int export_db)
        {

            // one_tape counts queued rows whose tape_number is 0. If it equals the size of
            // copy_queue, no tap has a tape number and the first define_sides scheme is used.
            // unique_sides becomes 1 as soon as any tap has a tape_number above 1, which switches
            // names from (Side s) to (Tape t Side s).
            int one_tape = 0;
            int unique_sides = 0;
            string dir_name = null;
            string destpath = app_config.tape_archivedir;
            string basepath = app_config.tape_basedir;
            // game_skipcc comes from the game's skip_cc column, repeated on every joined row.
            // skip_critical_check latches to true once that value is 1, and it is what filecopy
            // receives as skip_cc.
            int game_skipcc = 0;
            bool skip_critical_check = false;

            List<copy_filename> copy_queue = new List<copy_filename>();

            mysql_object query = new mysql_object(app_config);
            // The LEFT JOIN on taps yields one row per tap, ordered by tape and then side, so the
            // naming loops see taps in that order. A game without taps yields a single row whose
            // tap_id is null; that row is skipped and copy_queue stays empty, so the naming loops
            // do nothing.
            query.sql_query = String.Format("SELECT * FROM game_table LEFT JOIN publishers ON game_table.game_publisher=publishers.publisher_id LEFT JOIN loaders ON game_table.game_loader=loaders.loader_id LEFT JOIN taps ON game_table.game_id=taps.game_id WHERE game_table.game_id='{0}' ORDER BY tape_number, side_number", export_id);
            query.sql_command = new MySqlCommand(query.sql_query, query.sql_conn);
            query.sql_reader = query.sql_command.ExecuteReader();
            // count tracks the tap rows that passed the incomplete filter, so the games row is
            // queued only once, on the first of them.
            int count = 0;

            if (query.sql_reader.HasRows)
            {
                while (query.sql_reader.Read())
                {
                    if (query.sql_reader["tap_id"] != DBNull.Value)
                    {
                        // With ignore_incomplete 1, every row of a game whose is_complete is 0 is
                        // skipped, so such a game gets no folder, no files and no database rows.
                        if ((int)query.sql_reader["is_complete"] == 0 && app_config.ignore_incomplete == "1")
                        {
                            continue;
                        }

                        int tap_id  =   (int)query.sql_reader["tap_id"];
                        int filesize    =   (int)query.sql_reader["filesize"];
                        game_skipcc     =   (int)query.sql_reader["skip_cc"];
                        string sha256   =   (string)query.sql_reader["sha256"];                       

                        // Game title
                        string temp_game_title  = (string)query.sql_reader["game_title"];

                        // Game year
                        string temp_year = ((string)query.sql_reader["game_year"]);
                        // The year gets a trailing underscore only when it is present, so the
                        // folder reads Title_(1985_Pub)_[7] with a year and Title_(Pub)_[7]
                        // without one.
                        if (temp_year != "")
                        {
                            temp_year += "_";
                        }

                        // Filenames
                        string temp_frontimg    =   (string)query.sql_reader["game_frontcover"];
                        string temp_docs        =   (string)query.sql_reader["game_docs"];                       
                        string temp_scan        =   (string)query.sql_reader["game_fullscan"];
                        string temp_scanback    =   (string)query.sql_reader["game_fullscan_back"];
                        string temp_extras      =   (string)query.sql_reader["game_extras"];

                        // Publisher
                        string temp_publisher = "";
                        // A game whose publisher id has no matching row in publishers gets an
                        // empty publisher. This is what happens after its publisher is deleted and
                        // the game's field is reset to 0.
                        if (query.sql_reader["publisher"] != DBNull.Value)
                        {
                            temp_publisher  = (string)query.sql_reader["publisher"];
                        }
                      
                        //Tape number & postfix
                        int tape_number =   (int)query.sql_reader["tape_number"];
                        int side_number =   (int)query.sql_reader["side_number"];

                        // RC-ID
                        string temp_rc_id = ((int)query.sql_reader["rc_id"]).ToString();

                        // Loader
                        string temp_loadername;
                        // A loader id of 0 means no loader is set; button_deleteloader_Click also
                        // writes 0 for games of a deleted loader. Such taps are queued with the
                        // loader name Unknown.
                        if ((int)query.sql_reader["game_loader"] > 0)
                        {
                            temp_loadername = (string)query.sql_reader["loader_name"];
                        }
                        else
                        {
                            temp_loadername = "Unknown";
                        }

                        // CRC
                        string temp_tapex = (string)query.sql_reader["tapex_crc"];
                        // cassette_scan is stored relative to tape_basedir. An empty column leaves
                        // just the base directory, which ends with a backslash, so the scan is
                        // later neither copied nor logged as missing.
                        string temp_cassette_scan = basepath + (string)query.sql_reader["cassette_scan"];

                        // Directory name on exported archives 
                        dir_name    =   string.Format("{0}_({1}{2})_[{3}]", temp_game_title, temp_year, temp_publisher, temp_rc_id);

                        // Replace invalid characters with emptiness.
                        dir_name = dir_name.Replace(" ", "_");
                        dir_name = dir_name.Replace(":", "-");
                        // Every character that is invalid in file names or paths goes into one
                        // escaped character class and is removed. Spaces and colons have already
                        // been given substitutes before this point.
                        string regexsearch = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
                        Regex r = new Regex(string.Format("[{0}]", Regex.Escape(regexsearch)));
                        dir_name = r.Replace(dir_name, "");

                        if (tape_number == 0)
                        {
                            one_tape++;
                        }

                        if (tape_number > 1)
                        {
                            unique_sides = 1;
                        }                      

                        // Source file
                        string temp_source_file = basepath + (string)query.sql_reader["filename"];

                        // Source file (if not .tap -> .idx)
                        string temp_source_idx = Path.GetDirectoryName(temp_source_file) +  "\\" + (string)query.sql_reader["idx_filename"];

                        // Include always
                        int temp_include = (int)query.sql_reader["always_include"];

                        // Custom postfix
                        string temp_custompostfix = (string)query.sql_reader["custom_postfix"];

                        // Once set, skip_critical_check stays true for the rest of this call. It
                        // is only passed on to filecopy, where it turns off the auto-level and
                        // gamma correction.
                        if (game_skipcc == 1)
                            skip_critical_check = true;

                        // The idx path is the tap file's own directory plus idx_filename. An empty
                        // idx_filename, which btn_check_idx stores when no idx exists, therefore
                        // resolves to a directory path ending in a backslash, and filecopy neither
                        // copies nor logs it.
                        copy_queue.Add(new copy_filename(tap_id, temp_game_title, tape_number, side_number, temp_tapex, temp_loadername, temp_source_file, temp_source_idx, temp_cassette_scan, temp_include, temp_custompostfix, filesize, sha256));

                        // Copy the game's images, documents and extras to the destination paths:
                        filecopy(basepath+temp_frontimg, destpath+dir_name+"\\", "Front.jpg", true, skip_critical_check);
                        // These copies, and the front cover copy just above, run for every tap
                        // row. filecopy skips destinations that already exist, so only the first
                        // row of a game actually produces the files. The images ask for
                        // conversion. The PDF and the zip are plain copies and keep their source
                        // extension if it differs from the requested one.
                        filecopy(basepath+temp_docs, destpath+dir_name+"\\Extras\\", "Instructions.pdf", false, skip_critical_check);
                        filecopy(basepath+temp_scan, destpath+dir_name+"\\Extras\\", "Inlay.jpg", true, skip_critical_check);
                        filecopy(basepath+temp_scanback, destpath+dir_name+"\\Extras\\", "Inlay_back.jpg", true, skip_critical_check); 
                        // The extras file is copied only when its name ends in .zip. The extension
                        // test is case-sensitive, so a name ending in .ZIP is not copied.
                        if (Path.GetExtension(temp_extras) == ".zip" && temp_extras != "")
                        {
                            filecopy(basepath+temp_extras, destpath+dir_name+"\\Extras\\", "Extras.zip", false, skip_critical_check);
                        }

                        // Unlike the Unknown fallback above, the database row gets an empty loader
                        // name when the join found no loader.
                        string temp_loader = null;
                        if (query.sql_reader["loader_name"] != DBNull.Value)
                        {
                            temp_loader = (string)query.sql_reader["loader_name"];
                        }
                        else
                        {
                            temp_loader = "";
                        }
                        // In this file export_db is 1 only when worker_export_all passes it with
                        // create_db set to 1. The selected-game export passes 0 and queues
                        // nothing.
                        if (count == 0 && export_db == 1)
                        {
                            string temp_id              =   export_id.ToString();
                            string temp_game_title_db   =   temp_game_title;
                            string temp_game_year_db    =   (string)query.sql_reader["game_year"];
                            string temp_publisher_db    =   temp_publisher;
                            string temp_destdir_db      =   dir_name;
                            string temp_loader_db       =   temp_loader;
                            // worker_export_all binds the named parameters later from the
                            // game_queries fields. The cleaned folder name goes into game_path, so
                            // the database row points at the exported folder.
                            string query_addgame        =   "INSERT INTO games(id, game_title, game_year, game_publisher, game_path, game_loader) VALUES(@id, @game_title, @game_year, @game_publisher, @game_path, @game_loader);";
                            query_compilation_games.Add(new game_queries (query_addgame, temp_id, temp_game_title_db, temp_game_year_db, temp_publisher_db, temp_destdir_db, temp_loader_db));

                        }
                        count++;

                    }
                }
            }
            

            // Destination file name assignment.
            if (app_config.define_sides == "1")
            {

                // Uniquely identified side definitions in the database. Different game titles for identifying different tapes.
                if (one_tape == copy_queue.Count())
                {
                    // This branch runs when define_sides is 1 and every queued tap has tape_number
                    // 0, which includes an empty queue. Taps without a custom postfix are numbered
                    // in order: three such taps become Title, Title_a1 and Title_a2. A tap with
                    // postfix Demo becomes Title_Demo once the space is replaced.
                    int temp_side_count = 0;
                    int cassette_counter = 0;
                    for (int i = 0; i < copy_queue.Count(); i++)
                    {

                        string temp_game_name       =   copy_queue[i].game_title;
                        string temp_game_postfix    =   copy_queue[i].postfix;
                        string temp_cassette_scan   =   copy_queue[i].cassette_scan;
                        string temp_src_file        =   copy_queue[i].source_file;
                        string temp_src_idx         =   copy_queue[i].source_idx;

                        // File output
                        string temp_dest_file = null;
                        if (temp_game_postfix == "")
                        {
                            if (temp_side_count == 0)
                            {
                                temp_dest_file = temp_game_name;
                            }
                            else
                            {
                                temp_dest_file = String.Format(temp_game_name + "_a{0}", temp_side_count);
                            }
                            temp_side_count++;
                        }
                        else
                        {
                            temp_dest_file = temp_game_name + " " + temp_game_postfix;
                        }

                        // Replace invalid characters with emptiness.
                        temp_dest_file = temp_dest_file.Replace(" ", "_");
                        // Same cleanup as for the folder name, so a title such as Space Run: Part
                        // 2 becomes Space_Run-_Part_2.
                        temp_dest_file = temp_dest_file.Replace(":", "-");
                        string regexsearch = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
                        Regex r = new Regex(string.Format("[{0}]", Regex.Escape(regexsearch)));
                        temp_dest_file = r.Replace(temp_dest_file, "");

                        // Invoke file write actions
                        filecopy(temp_src_file, destpath + dir_name, temp_dest_file + ".tap", false, skip_critical_check);
                        filecopy(temp_src_idx, destpath + dir_name, temp_dest_file + ".tap", false, skip_critical_check);

                        // cassette4db holds the archive-relative scan name that is stored in the
                        // taps row. It stays empty when the tap has no scan file.
                        string cassette4db = "";

                        // Cassette scan
                        if (File.Exists(temp_cassette_scan))
                        {
                            string extension = Path.GetExtension(temp_cassette_scan);
                            string postfix = "Cassette";
                            
                            // The counter covers the whole game: the first scan found is
                            // Cassette.jpg, the second Cassette_2.jpg and the third
                            // Cassette_3.jpg. There is no Cassette_1.
                            if (cassette_counter > 0)
                            {
                                postfix += String.Format("_{0}", (cassette_counter + 1));
                            }                           
                            // With ImageMagick enabled the recorded name is forced to .jpg because
                            // filecopy converts the file. Otherwise filecopy keeps the source
                            // extension, which is also what is recorded here, so the name matches
                            // the file.
                            if (app_config.enable_imagemagick == "1")
                            {
                                extension = ".jpg";
                            }
                            filecopy(temp_cassette_scan, destpath + dir_name + "\\Extras\\", postfix + extension, true, skip_critical_check);
                            cassette_counter++;                        
                            cassette4db = postfix + extension;
                        }
                        else if (temp_cassette_scan != "" && !temp_cassette_scan.EndsWith("\\"))
                        {
                            using (StreamWriter errorlog = File.AppendText(app_config.sqlite_dir + "errorlog.txt"))
                            {
                                errorlog.WriteLine("File not found : " + temp_cassette_scan);
                            }
                        }

                        // Each exported tap gets one queued taps row, keyed by its MySQL tap_id.
                        // It carries the archive file name, size, hash, scan name, and the tape,
                        // side and postfix values from copy_queue.
                        if (export_db==1)
                        {
                            string query_addtap     =   "INSERT INTO taps (tap_id, game_id, filename, filesize, sha256, cassette_scan, tape_index, side_index, side_postfix) VALUES (@tap_id, @game_id, @filename, @filesize, @sha256, @cassette_scan, @tape_number, @tape_side, @side_postfix);";
                            int     temp_gameid     =   (int)query.sql_reader["game_id"];
                            string  temp_filename   =   temp_dest_file + ".tap";
                            int     temp_filesize   =   copy_queue[i].tape_filesize;
                            string  temp_sha256     =   copy_queue[i].tape_sha256;
                            string  temp_cassdb     =   cassette4db;
                            int     temp_tapeindex  =   copy_queue[i].game_tape;
                            int     temp_side_index =   copy_queue[i].game_side;
                            string  temp_sidepostfx =   copy_queue[i].postfix;
                            query_compilation_taps.Add(new tap_queries(query_addtap, copy_queue[i].tap_id, temp_gameid, temp_filename, temp_filesize, temp_sha256, temp_cassdb, temp_tapeindex, temp_side_index, temp_sidepostfx));
                        }
                    }
                
                }
                // Unique sides are not defined: Tape x Side y defintions
                else
                {
                    // This branch runs when define_sides is 1 and at least one tap has a tape
                    // number. Taps with tape_number 0 are left out, so a game mixing numbered and
                    // unnumbered taps exports only the numbered ones.
                    int cassette_counter = 0;

                    for (int i = 0; i < copy_queue.Count(); i++)
                    {
                        if (copy_queue[i].game_tape>0) //Tape 0 side 0 would mean "no tape number used" (Tape x is missing in title). Skip such
                        {
                            string temp_game_name       =   copy_queue[i].game_title;
                            string temp_game_tape       =   null;
                            string temp_src_file        =   copy_queue[i].source_file;
                            string temp_src_idx         =   copy_queue[i].source_idx;
                            string temp_cassette_scan   =   copy_queue[i].cassette_scan;

                            // File output
                            string  temp_dest_file = null;
                            // Tape numbers appear only when some tap is on tape 2 or higher. Tape
                            // 1 side 2 gives Title (Side 2) for a one-tape game but Title (Tape 1
                            // Side 2) when a second tape exists, which becomes
                            // Title_(Tape_1_Side_2) after cleanup.
                            if (unique_sides == 1)
                            {
                                temp_game_tape  =   string.Format("(Tape {0} Side {1})", copy_queue[i].game_tape, copy_queue[i].game_side);
                            }
                            else
                            {
                                temp_game_tape  =   string.Format("(Side {0})", copy_queue[i].game_side);
                            }
                            temp_dest_file  =   temp_game_name + " " + temp_game_tape;

                            // Replace invalid characters with emptiness.
                            temp_dest_file = temp_dest_file.Replace(" ", "_");
                            temp_dest_file = temp_dest_file.Replace(":", "-");
                            string regexsearch = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
                            Regex r = new Regex(string.Format("[{0}]", Regex.Escape(regexsearch)));
                            temp_dest_file = r.Replace(temp_dest_file, "");

                            // Invoke file write actions
                            // Fail safe: write _n to .tap and .idx filename if such exists.
                            if (app_config.valvivel_ocdmode == "2")
                            {
                                // Only in mode 2, which btn_export_valvivel_Click sets for one
                                // export: a tap name already present in the folder, for example
                                // from two rows with the same tape and side, is not skipped.
                                // Instead the file is saved under the first free _aN suffix,
                                // counting up from 1.
                                if (File.Exists(destpath + dir_name + "\\" + temp_dest_file + ".tap")) 
                                {
                                    int file_count = 1;
                                    // Probes Title_a1.tap, Title_a2.tap and so on until a name is
                                    // free. When only _a1 is taken, file_count ends at 2.
                                    while (File.Exists(destpath + dir_name + "\\" + temp_dest_file + "_a" + file_count + ".tap"))
                                        file_count++;

                                    filecopy(temp_src_file, destpath + dir_name, temp_dest_file + "_a" + file_count + ".tap", false, false);
                                    filecopy(temp_src_idx, destpath + dir_name, temp_dest_file + "_" + file_count + ".idx", false, false);
                                }
                                else
                                {
                                    filecopy(temp_src_file, destpath + dir_name, temp_dest_file + ".tap", false, false);
                                    filecopy(temp_src_idx, destpath + dir_name, temp_dest_file + ".idx", false, false);
                                }
                            }  
                            else
                            {                                     
                                // Outside mode 2, filecopy skips existing destinations, so a
                                // second tap that computes the same name is not written.
                                filecopy(temp_src_file, destpath + dir_name, temp_dest_file + ".tap", false, false);
                                filecopy(temp_src_idx, destpath + dir_name, temp_dest_file + ".idx", false, false);
                            }

                            string cassette4db = "";
                            
                            // Cassette scan
                            if (File.Exists(temp_cassette_scan))
                            {
                                string extension    =   Path.GetExtension(temp_cassette_scan);
                                string postfix      =   "Cassette";

                                if (cassette_counter>0)
                                {
                                    postfix     +=  string.Format("_{0}", (cassette_counter + 1));
                                }                                
                                if (app_config.enable_imagemagick=="1")
                                {
                                    extension   =   ".jpg";
                                }
                                filecopy(temp_cassette_scan, destpath+dir_name+"\\Extras\\", postfix+extension, true, skip_critical_check);
                                cassette_counter++;                                
                                cassette4db = postfix + extension;                                
                            }

                            else if (temp_cassette_scan != "" && !temp_cassette_scan.EndsWith("\\"))
                            {
                                using (StreamWriter errorlog = File.AppendText(app_config.sqlite_dir + "errorlog.txt"))
                                {
                                    errorlog.WriteLine("File not found : " + temp_cassette_scan);
                                }
                            }

                            // Queued only for taps that reach this point, so the tape-0 taps
                            // skipped in this branch have no row in the SQLite taps table.
                            if (export_db == 1)
                            {
                                string query_addtap     =   "INSERT INTO taps (tap_id, game_id, filename, filesize, sha256, cassette_scan, tape_index, side_index, side_postfix) VALUES (@tap_id, @game_id, @filename, @filesize, @sha256, @cassette_scan, @tape_number, @tape_side, @side_postfix);";
                                int     temp_gameid     =   (int)query.sql_reader["game_id"];
                                string  temp_filename   =   temp_dest_file + ".tap";
                                int     temp_filesize   =   copy_queue[i].tape_filesize;
                                string  temp_sha256     =   copy_queue[i].tape_sha256;
                                string  temp_cassdb     =   cassette4db;
                                int     temp_tapeindex  =   copy_queue[i].game_tape;
                                int     temp_side_index =   copy_queue[i].game_side;
                                string  temp_sidepostfx =   copy_queue[i].postfix;
                                query_compilation_taps.Add(new tap_queries(query_addtap, copy_queue[i].tap_id, temp_gameid, temp_filename, temp_filesize, temp_sha256, temp_cassdb, temp_tapeindex, temp_side_index, temp_sidepostfx));
                            }
                        }
                    }
                }
            }

            // Everything without side definitions.
            else 
            {
                // This branch runs when define_sides is not 1. Only taps whose queued unique value
                // is 1 or whose tape number is 0 are exported; all other taps are left out. Names
                // follow the same order-based scheme as the first branch.
                int temp_side_count     =   0;
                int cassette_counter    =   0;
                for (int i = 0; i < copy_queue.Count(); i++)
                {            
                    string temp_game_name       =   copy_queue[i].game_title;    
                    string temp_game_postfix    =   copy_queue[i].postfix;
                    string temp_cassette_scan   =   copy_queue[i].cassette_scan;                    
                    string temp_src_file        =   copy_queue[i].source_file;   
                    string temp_src_idx         =   copy_queue[i].source_idx;
                    int temp_unique             =   copy_queue[i].unique;       
                    int temp_game_tape          =   copy_queue[i].game_tape;    
                    string temp_dest_file       =   null;                                                    
                        
                    if (temp_unique == 1 || temp_game_tape==0) // If the entry has no designated number, we presume it wants to have a postfix_number.
                    {
                        
                        // If unique, do not assing tape/postfix numbers
                        if (temp_game_postfix=="")
                        {
                            // temp_side_count advances only for taps without a postfix, so a
                            // postfixed tap in between does not use up a number. Taps queued as no
                            // postfix, Demo, and no postfix become Title, Title_Demo and Title_a1.
                            if (temp_side_count==0)
                            {
                                temp_dest_file = temp_game_name;
                            }
                            else
                            {
                                temp_dest_file = String.Format(temp_game_name + "_a{0}", temp_side_count);
                            }
                            temp_side_count++;                         
                        }
                        else
                        {
                            temp_dest_file = temp_game_name + " " + temp_game_postfix;
                        }
                        
                        // Replace invalid characters with emptiness.
                        temp_dest_file = temp_dest_file.Replace(" ", "_");
                        temp_dest_file = temp_dest_file.Replace(":", "-");
                        string regexsearch = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
                        Regex r = new Regex(string.Format("[{0}]", Regex.Escape(regexsearch)));
                        temp_dest_file = r.Replace(temp_dest_file, "");                                               

                        // Invoke file write actions
                        filecopy(temp_src_file, destpath+dir_name, temp_dest_file + ".tap", false, skip_critical_check);
                        // Here the idx file keeps its .idx extension and sits next to the tap file
                        // of the same base name.
                        filecopy(temp_src_idx, destpath+dir_name, temp_dest_file + ".idx", false, skip_critical_check);
                                              
                        string cassette4db = "";
                        // Cassette scan
                        if (File.Exists(temp_cassette_scan))
                        {
                            string extension = Path.GetExtension(temp_cassette_scan);                         
                            string postfix = "Cassette";
                            if (cassette_counter > 0)
                            {
                                postfix += String.Format("_{0}", (cassette_counter + 1));
                            }
                            if (app_config.enable_imagemagick == "1")
                            {
                                extension = ".jpg";
                            }
                            filecopy(temp_cassette_scan, destpath + dir_name + "\\Extras\\", postfix + extension, true, skip_critical_check);
                            cassette_counter++;                         
                            cassette4db = postfix + extension;
                        }
                        else if (temp_cassette_scan != "" && !temp_cassette_scan.EndsWith("\\"))
                        {
                            using (StreamWriter errorlog = File.AppendText(app_config.sqlite_dir + "errorlog.txt"))
                            {
                                errorlog.WriteLine("File not found : " + temp_cassette_scan);
                            }
                        }
                        // Queued the same way as in the other branches, so the SQLite file name is
                        // always the cleaned name plus .tap, whatever scheme produced it.
                        if (export_db == 1)
                        {
                            string query_addtap     =   "INSERT INTO taps (tap_id, game_id, filename, filesize, sha256, cassette_scan, tape_index, side_index, side_postfix) VALUES (@tap_id, @game_id, @filename, @filesize, @sha256, @cassette_scan, @tape_number, @tape_side, @side_postfix);";
                            int     temp_gameid     =   (int)query.sql_reader["game_id"];
                            string  temp_filename   =   temp_dest_file + ".tap";
                            int     temp_filesize   =   copy_queue[i].tape_filesize;
                            string  temp_sha256     =   copy_queue[i].tape_sha256;
                            string  temp_cassdb     =   cassette4db;
                            int     temp_tapeindex  =   copy_queue[i].game_tape;
                            int     temp_side_index =   copy_queue[i].game_side;
                            string  temp_sidepostfx =   copy_queue[i].postfix;
                            query_compilation_taps.Add(new tap_queries(query_addtap, copy_queue[i].tap_id, temp_gameid, temp_filename, temp_filesize, temp_sha256, temp_cassdb,temp_tapeindex,temp_side_index,temp_sidepostfx));
                        }
                    }
                }
            }
            // The connection opened for the game query stays open through all the copying and is
            // closed once, here.
            query.disconnect();
        }


        /// <summary>
        /// Loads config.cfg from the working directory into app_config. Every key is read with
        /// read_config_parameter, so a missing key leaves its field null. If the file cannot be
        /// read, a message is shown, app_config keeps its initial values and the constructor goes
        /// on into check_db.
        /// </summary>
        public void read_config()
        {

            string[] config_parameters = null;

            try
            {
                config_parameters = File.ReadAllLines("config.cfg");
            }
            catch
            {
                MessageBox.Show("Failed to load config. Please make sure\nconfig.cfg is in the application folder.", "Error!", MessageBoxButton.OK);
                config_parameters = null;
            }

            if (config_parameters != null)
            {
                // Read the MySQL parameters
                app_config.mysql_server     =   read_config_parameter(config_parameters, "mysql_server");
                app_config.mysql_pass       =   read_config_parameter(config_parameters, "mysql_pass");
                app_config.mysql_user       =   read_config_parameter(config_parameters, "mysql_user");
                app_config.mysql_database   =   read_config_parameter(config_parameters, "mysql_database");

                // Read the PC's source directory
                app_config.tape_basedir     =   read_config_parameter(config_parameters, "tape_basedir");
                app_config.sqlite_dir       =   read_config_parameter(config_parameters, "sqlite_dir");
                app_config.create_db        =   read_config_parameter(config_parameters, "create_db");

                // The base, archive and SQLite directories get a trailing backslash because the
                // rest of the file joins them to relative names by plain concatenation, as in
                // tape_basedir + filename or sqlite_dir + errorlog.txt.
                if (!app_config.tape_basedir.EndsWith("\\")) 
                {
                    app_config.tape_basedir += "\\";
                }

                // Read archive directory
                app_config.tape_archivedir  =   read_config_parameter(config_parameters, "tape_archivedir");
                if (!app_config.tape_archivedir.EndsWith("\\"))
                {
                    app_config.tape_archivedir += "\\";
                }
                if (!app_config.sqlite_dir.EndsWith("\\"))
                {
                    app_config.sqlite_dir += "\\";
                }
                // Sides defined?
                app_config.define_sides = read_config_parameter(config_parameters, "define_sides");
                // Checking the box raises its Checked event, which sets define_sides to 1 again.
                // When the value is not 1 the box is left as it is.
                if (app_config.define_sides == "1")
                {                  
                    check_side_definitions.IsChecked = true;
                }

                // Enable Imagemagick for image resampling and color reduction (autolevel)
                app_config.enable_imagemagick = read_config_parameter(config_parameters, "enable_imagemagick");
                app_config.resample_dpi = read_config_parameter(config_parameters, "resample_dpi");
                app_config.autolevel_correction = read_config_parameter(config_parameters, "autolevel_correction");

                // Ignore .jpg scans (no imagemagick call)
                app_config.ignore_jpg = read_config_parameter(config_parameters, "ignore_jpg");

                // Ignore entries that are marked as is_complete = 0
                app_config.ignore_incomplete = read_config_parameter(config_parameters, "ignore_incomplete");

                // Super Secret feature set for VALVIVEL
                app_config.valvivel_ocdmode = read_config_parameter(config_parameters, "valvivel_super_secret_ocdmode");

                // Probes ImageMagick by starting magick.exe with no arguments. If Process.Start
                // throws, for instance because the program cannot be found, conversion is turned
                // off for the session. The probe process is not waited for.
                if (app_config.enable_imagemagick == "1")
                {
                    try
                    {
                        using (Process magick = new Process())
                        {
                            magick.StartInfo.FileName = "magick.exe";
                            magick.StartInfo.UseShellExecute = false;
                            magick.StartInfo.CreateNoWindow = true;
                            magick.Start();
                        }
                    }
                    catch
                    {
                        MessageBox.Show("ImageMagick not found. Feature disabled!", "Error", MessageBoxButton.OK);
                        app_config.enable_imagemagick = "0";
                    }

                }
            }

        }

        // Tape selection box contents
        private void show_tape(object sender, System.Windows.Controls.SelectedCellsChangedEventArgs e)
        {
            // Runs when the tap grid selection changes. It queries the chosen tap by id and copies
            // its columns into the edit fields that btn_update_tap, btn_check_idx and
            // btn_delete_tap read later, above all the tap id box.
            if (tap_grid.SelectedItem != null)
            {
                tap_file selected_tap   =   (tap_file)tap_grid.SelectedItem;
                int selected_tap_id     =   selected_tap.tap_id;

                mysql_object image_box = new mysql_object(app_config);
                image_box.sql_query = String.Format("SELECT * FROM taps WHERE tap_id='{0}'", selected_tap_id);
                image_box.sql_command = new MySqlCommand(image_box.sql_query, image_box.sql_conn);
                image_box.sql_reader = image_box.sql_command.ExecuteReader();

                image_box.sql_reader.Read();
                if (image_box.sql_reader["tap_id"] != null)
                {
                    int temp_tap_id     =   (int)image_box.sql_reader["tap_id"];
                    int temp_game_id    =   (int)image_box.sql_reader["game_id"];
                    int temp_filesize   =   (int)image_box.sql_reader["filesize"];
                    int temp_tapnum     =   (int)image_box.sql_reader["tape_number"];
                    int temp_tapside    =   (int)image_box.sql_reader["side_number"];
                    tapedit_tap_id.Text = temp_tap_id.ToString();
                    tapedit_game_id.Text = temp_game_id.ToString();
                    tapedit_tape_number.Text = temp_tapnum.ToString();
                    tapedit_tape_side.Text = temp_tapside.ToString();
                    tapedit_filesize.Text = temp_filesize.ToString();
                    tapedit_sha256.Text = (string)image_box.sql_reader["sha256"];
                    tapedit_filename.Text = (string)image_box.sql_reader["filename"];                  
                    tapedit_crc32_tapclean.Text = (string)image_box.sql_reader["tapclean_crc"];
                    tapedit_crc32_tapex.Text = (string)image_box.sql_reader["tapex_crc"];
                    tapedit_cassettescan.Text = (string)image_box.sql_reader["cassette_scan"];
                    tapedit_custompostfix.Text = (string)image_box.sql_reader["custom_postfix"];
                    // always_include is stored as 0 or 1; any value other than 1 unchecks the box.
                    if ((int)image_box.sql_reader["always_include"] == 1)
                    {
                        tapedit_checkalways.IsChecked = true;
                    }
                    else
                    {
                        tapedit_checkalways.IsChecked = false;
                    }                   
                }
                image_box.disconnect();
            }
        }

        /// <summary>
        /// Loads the selected game and its taps into the edit tab. tb_listpos and tb_gameid keep
        /// the list index and database id that btn_update_Click, btn_delete_entry_click,
        /// btn_add_taps and the selected-game export read back. The game reader is closed before
        /// the combo boxes are refilled and before the tap query, because that query reuses the
        /// same command and connection, which cannot have two readers open.
        /// </summary>
        private void ShowEntry(object sender, EventArgs e)
        {

            // Sender is the game list box
            ListBox senderbox = (ListBox)sender;

            // Empty listbox situation 
            if (senderbox.Items.Count==0)
                return;

            // No selected item
            if (senderbox.SelectedItem == null)
                return;

            int gameid = ((listbox_object)senderbox.SelectedItem).game_id;
            int selection = senderbox.SelectedIndex;

            mysql_object query          =   new mysql_object(app_config);
            query.sql_query             =   "SELECT * FROM game_table LEFT JOIN publishers ON game_table.game_publisher=publishers.publisher_id LEFT JOIN loaders ON game_table.game_loader=loaders.loader_id WHERE game_id=" + gameid;
            query.sql_command           =   new MySqlCommand(query.sql_query, query.sql_conn);
            query.sql_reader            =   query.sql_command.ExecuteReader();
            query.sql_reader.Read();

            // 0 stands for no selection when the joined publisher or loader row is missing. The
            // combo boxes get these values only at the end, after they have been refilled.
            int value_publisher         =   0;
            int value_loader            =   0;

            if (query.sql_reader["publisher_id"] != System.DBNull.Value)
            {
                value_publisher  = (int)query.sql_reader["publisher_id"];
            }

            int temp_rcid               =   (int)query.sql_reader["rc_id"];
            if (query.sql_reader["loader_id"] != System.DBNull.Value)
            {
                value_loader    = (int)query.sql_reader["loader_id"];
            }

            string   temp_game_title    =   (string)query.sql_reader["game_title"];
            string   temp_game_year     =   (string)query.sql_reader["game_year"];
            string   temp_frontimg      =   (string)query.sql_reader["game_frontcover"];
            string   temp_docs          =   (string)query.sql_reader["game_docs"];           
            string   temp_scan          =   (string)query.sql_reader["game_fullscan"];
            string   temp_scanback      =   (string)query.sql_reader["game_fullscan_back"];
            string   temp_extras        =   (string)query.sql_reader["game_extras"];
            int temp_completed          =   (int)query.sql_reader["is_complete"];
            int temp_game_skipcc        =   (int)query.sql_reader["skip_cc"];
            string temp_intern_comment  =   (string)query.sql_reader["internal_comment"];


            // Insert the data  
            tb_listpos.Content          =   selection;
            tb_gameid.Content           =   gameid;
            tb_gametitle.Text           =   temp_game_title;
            tb_year.Text                =   temp_game_year;
            tb_internal.Text            =   temp_intern_comment;
            tb_rcid.Text                =   temp_rcid.ToString();
            fn_frontjpg.Text            =   temp_frontimg;
            fn_docs.Text                =   temp_docs;
            fn_extras.Text              =   temp_extras;
            fn_fullscan.Text            =   temp_scan;
            fn_fullscan_back.Text       =   temp_scanback;
            if (temp_completed==1)
            {
                check_completed.IsChecked       =   true;
            }
            else
            {
                check_completed.IsChecked       =   false;
            }
            if (temp_game_skipcc == 1)
            {
                check_skip_cc.IsChecked         =   true;
            }
            else
            {
                check_skip_cc.IsChecked         =   false;
            }

            query.sql_reader.Close();
            query.populate_publisherlist(query, cb_publisher);
            query.populate_publisherlist(query, combobox_publisheredit);
            query.populate_loaderlist(query, cb_loader);
            query.populate_loaderlist(query, combobox_loaderedit);
            

            // Tape selection box contents
            query.sql_command.CommandText = string.Format("SELECT * FROM taps WHERE game_id={0} ORDER BY filename", gameid); ;
            // Reuses the command object by changing its CommandText. The taps here are sorted by
            // file name, not by tape and side.
            query.sql_reader = query.sql_command.ExecuteReader();
            tap_grid.Items.Clear();

            // Clear out tape information
            tapedit_sha256.Clear();
            // The fields of a previously selected tap are cleared. With the tap id box empty,
            // btn_update_tap and btn_delete_tap return at once instead of acting on a tap of
            // another game.
            tapedit_filename.Clear();
            tapedit_filesize.Clear();
            tapedit_game_id.Clear();
            tapedit_crc32_tapclean.Clear();
            tapedit_crc32_tapex.Clear();
            tapedit_tape_number.Clear();
            tapedit_tape_side.Clear();
            tapedit_tap_id.Clear();
            tapedit_cassettescan.Clear();
            tapedit_checkalways.IsChecked = false;
            tapedit_custompostfix.Clear();

            while (query.sql_reader.Read())
            {
                string temp_idxpresent;
                // The grid shows only whether an idx file name is recorded, as Yes or No, not the
                // name itself.
                if ((string)query.sql_reader["idx_filename"]=="")
                {
                    temp_idxpresent   =   "No";
                }
                else
                {
                    temp_idxpresent   =   "Yes";
                }
                int    temp_tap_id      =   (int)query.sql_reader["tap_id"];
                string temp_filename    =   (string)query.sql_reader["filename"];
                long   temp_filesize    =   (int)query.sql_reader["filesize"];
                int    temp_tape_number =   (int)query.sql_reader["tape_number"];
                int    temp_tape_side   =   (int)query.sql_reader["side_number"];
                string temp_tapex_crc   =   (string)query.sql_reader["tapex_crc"];
                string temp_tapclean_crc =   (string)query.sql_reader["tapclean_crc"];
                int temp_always_include =   (int)query.sql_reader["always_include"];
                string temp_cst_scan    =   (string)query.sql_reader["cassette_scan"];                
                tap_grid.Items.Add(new tap_file(temp_tap_id, temp_filename, temp_idxpresent, temp_filesize, temp_tape_number, temp_tape_side, temp_tapex_crc, temp_tapclean_crc, temp_always_include, temp_cst_scan));
            }
            // Set last because populate_publisherlist and populate_loaderlist rebuilt these items
            // earlier in this method.
            cb_publisher.SelectedValue  =   value_publisher;
            cb_loader.SelectedValue     =   value_loader;
            query.disconnect();
        }

        /// <summary>
        /// Returns 0 when the schema is usable and -1 when the program should exit. It counts which
        /// of the four tables game_table, loaders, publishers and taps are missing from the
        /// configured schema. All four missing means a fresh database, which the user may create
        /// with the sql_init resource script. One to three missing means a partial or unrelated set
        /// of tables and is reported as an error. For example, if only taps exists, missing_tables
        /// is 3 and the method returns -1.
        /// </summary>
        private int check_db()
        {
            int missing_tables = 0;

            mysql_object query_check = new mysql_object(app_config);

            query_check.sql_query = "SELECT * FROM information_schema.tables WHERE table_schema = @schema AND table_name = 'game_table' LIMIT 1;";
            query_check.sql_command = new MySqlCommand(query_check.sql_query, query_check.sql_conn);
            // The schema name is bound as a parameter. Each check disposes its reader before the
            // next command because the connection cannot hold two open readers.
            query_check.sql_command.Parameters.AddWithValue("@schema", app_config.mysql_database);
            query_check.sql_reader = query_check.sql_command.ExecuteReader();
            if (!query_check.sql_reader.HasRows)
            {
                missing_tables++;
            }
            query_check.sql_reader.Dispose();

            query_check.sql_query = "SELECT * FROM information_schema.tables WHERE table_schema = @schema AND table_name = 'loaders' LIMIT 1;";
            query_check.sql_command = new MySqlCommand(query_check.sql_query, query_check.sql_conn);
            query_check.sql_command.Parameters.AddWithValue("@schema", app_config.mysql_database);
            query_check.sql_reader = query_check.sql_command.ExecuteReader();
            if (!query_check.sql_reader.HasRows)
            {
                missing_tables++;
            }
            query_check.sql_reader.Dispose();

            query_check.sql_query = "SELECT * FROM information_schema.tables WHERE table_schema = @schema AND table_name = 'publishers' LIMIT 1;";
            query_check.sql_command = new MySqlCommand(query_check.sql_query, query_check.sql_conn);
            query_check.sql_command.Parameters.AddWithValue("@schema", app_config.mysql_database);
            query_check.sql_reader = query_check.sql_command.ExecuteReader();
            if (!query_check.sql_reader.HasRows)
            {
                missing_tables++;
            }
            query_check.sql_reader.Dispose();

            query_check.sql_query = "SELECT * FROM information_schema.tables WHERE table_schema = @schema AND table_name = 'taps' LIMIT 1;";
            query_check.sql_command = new MySqlCommand(query_check.sql_query, query_check.sql_conn);
            query_check.sql_command.Parameters.AddWithValue("@schema", app_config.mysql_database);
            query_check.sql_reader = query_check.sql_command.ExecuteReader();
            if (!query_check.sql_reader.HasRows)
            {
                missing_tables++;
            }
            query_check.sql_reader.Dispose();

            query_check.disconnect();
            query_check = null;

            if (missing_tables == 4)
            {
                MessageBoxResult result = MessageBox.Show("Tapemanager database does not exist. Do you want to\r\ncreate it? Creation will take a few seconds, so be patient.\r\nIf you choose to not create the database, the program will exit.", "Error", MessageBoxButton.YesNo, MessageBoxImage.Hand);
                if (result == MessageBoxResult.Yes)
                {
                    query_check = new mysql_object(app_config);                    
                    query_check.sql_query = Properties.Resources.sql_init;
                    query_check.sql_command = new MySqlCommand(query_check.sql_query, query_check.sql_conn);
                    // The whole resource script runs as one command text. On success the method
                    // falls through to return 0 without checking the tables again.
                    query_check.sql_command.ExecuteNonQuery();
                    query_check.disconnect();
                }
                else
                {
                    return -1;
                }
            }
            if (missing_tables > 0 && missing_tables < 4)
            {
                MessageBox.Show("There is one or more tables using the same names as\r\nTapemanager in your database. Tapemanager needs to be\r\nable to create the following tables:\r\ngame_table, publishers, loaders and taps.\r\nProgram will exit.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Appends one entry per game to listbox, so a caller that reloads must clear it first, as
        /// btn_reload_list_click does. Each entry shows Title [rc_id], then a space, then * when
        /// the game is incomplete and + when it has an internal comment: an incomplete game with a
        /// comment shows Space Run [7] *+. The method also fills the registration and edit combo
        /// boxes and the complete and total counters.
        /// </summary>
        private void db_populate_list(ListBox listbox)
        {
            mysql_object db_query = new mysql_object(app_config);

            int temp_completed  =   0;
            int temp_total      =   0;
           
            db_query.sql_query = "SELECT * FROM game_table LEFT JOIN publishers ON game_table.game_publisher=publishers.publisher_id ORDER BY game_title, rc_id";
            db_query.sql_command = new MySqlCommand(db_query.sql_query, db_query.sql_conn);
            db_query.sql_reader = db_query.sql_command.ExecuteReader();           
       
            while (db_query.sql_reader.Read())
            {              
                int    temp_comp    =   (int)db_query.sql_reader["is_complete"];                
                int    temp_id      =   (int)db_query.sql_reader["game_id"];
                int    temp_rcid    =   (int)db_query.sql_reader["rc_id"];
                string temp_game    =   (string)db_query.sql_reader["game_title"];               
                string temp_cmnt    =   (string)db_query.sql_reader["internal_comment"];               
                string temp_compstr =   " ";
                if (temp_comp == 0)
                {
                    temp_compstr += "*";
                }
                if (temp_cmnt != "")
                {
                    temp_compstr += "+";
                }
                if (temp_comp==1)
                {
                    temp_completed++;
                }
                listbox.Items.Add(new listbox_object(temp_id, (temp_game + " [" + temp_rcid + "]") + temp_compstr));
                temp_total++;
            }

            db_query.sql_reader.Close();

            // Add publishers to the combobox
            db_query.populate_publisherlist(db_query, cb_reg_publisher);
            db_query.populate_publisherlist(db_query, combobox_publisheredit);
            
            // Add loaders to the combobox
            db_query.populate_loaderlist(db_query, cb_reg_loader);
            db_query.populate_loaderlist(db_query, combobox_loaderedit);

            label_countercomplete.Content = temp_completed.ToString();
            label_countertotal.Content = temp_total.ToString();
            db_query.disconnect();
        }

        /// <summary>
        /// Registers a new game from the register tab, then creates its tap slots, then clears the
        /// form. The title and rc_id check only sets a warning label; the insert runs whether or
        /// not a match was found.
        /// </summary>
        private void btn_register_click(object sender, RoutedEventArgs e)
        {

            int temp_rcid = 0;
            int temp_publ = 0;
            int temp_load = 0;

            // Check the "registry" values
            int.TryParse(tb_reg_rc_id.Text, out temp_rcid);
            // Index 0 is treated as no choice and leaves the id at 0. SelectedValue is cast to int
            // only for a later item.
            if (cb_reg_publisher.SelectedIndex > 0)
            {
                temp_publ = (int)cb_reg_publisher.SelectedValue;
            }
            if (cb_reg_loader.SelectedIndex > 0)
            {
                temp_load = (int)cb_reg_loader.SelectedValue;
            }

            // Escapes
            string  temp_gametitle      =   MySqlHelper.EscapeString(tb_reg_gametitle.Text);
            // The escaped title is used only in the SQL text. The unescaped copy is what the list
            // box shows, so a title containing a quote is displayed as typed.
            string  temp_gametitle2     =   tb_reg_gametitle.Text;
            string  temp_gameyear       =   MySqlHelper.EscapeString(tb_reg_year.Text);            
            string  temp_file_frntimg   =   MySqlHelper.EscapeString(fn_reg_frontjpg.Text);
            string  temp_file_docs      =   MySqlHelper.EscapeString(fn_reg_docs.Text);         
            string  temp_file_scan      =   MySqlHelper.EscapeString(fn_reg_fullscan.Text);
            string  temp_file_scan_back =   MySqlHelper.EscapeString(fn_reg_fullscanback.Text);
            string  temp_file_extr      =   MySqlHelper.EscapeString(fn_reg_extras.Text);
            string  cass_11             =   MySqlHelper.EscapeString(fn_cassette_tape1_side1.Text);
            string  cass_12             =   MySqlHelper.EscapeString(fn_cassette_tape1_side2.Text);
            string  cass_21             =   MySqlHelper.EscapeString(fn_cassette_tape2_side1.Text);
            string  cass_22             =   MySqlHelper.EscapeString(fn_cassette_tape2_side2.Text);
            string  postfix_11          =   MySqlHelper.EscapeString(postfix_tape1_side1.Text);
            string  postfix_12          =   MySqlHelper.EscapeString(postfix_tape1_side2.Text);
            string  postfix_21          =   MySqlHelper.EscapeString(postfix_tape2_side1.Text);
            string  postfix_22          =   MySqlHelper.EscapeString(postfix_tape2_side2.Text);
 

            int temp_completed = 0;
            int temp_skipcc = 0;

            if (reg_completed.IsChecked == true)
            {
                temp_completed = 1;
            }
            else
            {
                temp_completed = 0;
            }

            if (reg_skip_cc.IsChecked == true)
            {
                temp_skipcc = 1;
            }
            else
            {
                temp_skipcc = 0;
            }

            // First check the title and rc id. Inform user if another entry is using them already.
            mysql_object query   =   new mysql_object(app_config);
            query.sql_query      =   String.Format("SELECT * FROM game_table WHERE game_title='{0}' OR rc_id='{1}'", temp_gametitle, temp_rcid);
            query.sql_command    =   new MySqlCommand(query.sql_query, query.sql_conn);
            query.sql_reader     =   query.sql_command.ExecuteReader();

            if (query.sql_reader.HasRows)
            {
                label_regmessage.Content = "Note: There was already an entry using either the same title and/or rc id registered. Intentional?";
            }
            else
            {
                label_regmessage.Content = "";
            }
            query.sql_reader.Close();

            // Game table registry
            query.sql_command.Dispose();
            // The values are placed by position, so the placeholders must follow the table's
            // column order. Here the rc_id ({6}) comes after the extras file ({10}), followed by
            // is_complete ({9}), skip_cc ({11}) and an empty last column. DEFAULT lets MySQL
            // assign the game id.
            query.sql_query = String.Format(
            "INSERT INTO game_table VALUES(DEFAULT, '{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{7}', '{8}', '{10}', '{6}', '{9}', '{11}', '')",
            temp_gametitle,
            temp_gameyear,
            temp_publ,
            temp_load,
            temp_file_frntimg,
            temp_file_docs,
            temp_rcid,
            temp_file_scan,
            temp_file_scan_back,
            temp_completed,
            temp_file_extr,
            temp_skipcc);
            query.sql_command = new MySqlCommand(query.sql_query, query.sql_conn);
            query.sql_command.ExecuteNonQuery();
            
            // The new auto-increment id links this game to the tap rows created below and to the
            // new list entry.
            int last_id = (int)query.sql_command.LastInsertedId;          
               
            // The new entry can get the * marker but never +, because a freshly registered game
            // has no internal comment.
            if (temp_completed == 1)
            {
                this.gamelistbox.Items.Add(new listbox_object(last_id, temp_gametitle2 + " [" + temp_rcid + "]"));
            }
            else
            {
                this.gamelistbox.Items.Add(new listbox_object(last_id, temp_gametitle2 + " [" + temp_rcid + "]" + " *"));
            }
            gamelistbox.Items.Refresh();  
            query.disconnect();

            // Tap file registry
            tap_file mytap = new tap_file();
            // Tape and side numbers are fixed by field: the four calls are tape 1 side 1, tape 1
            // side 2, tape 2 side 1 and tape 2 side 2. Each call receives the new game id and
            // app_config and handles its slot on its own.
            mytap.create_entry(last_id, fn_tape1_side1.Text, 1, 1, app_config, tapex_crc_tape1_side1.Text, tapclean_crc_tape1_side1.Text, (bool)check_tape1_side1.IsChecked, cass_11, postfix_11);
            mytap.create_entry(last_id, fn_tape1_side2.Text, 1, 2, app_config, tapex_crc_tape1_side2.Text, tapclean_crc_tape1_side2.Text, (bool)check_tape1_side2.IsChecked, cass_12, postfix_12);
            mytap.create_entry(last_id, fn_tape2_side1.Text, 2, 1, app_config, tapex_crc_tape2_side1.Text, tapclean_crc_tape2_side1.Text, (bool)check_tape2_side1.IsChecked, cass_21, postfix_21);
            mytap.create_entry(last_id, fn_tape2_side2.Text, 2, 2, app_config, tapex_crc_tape2_side2.Text, tapclean_crc_tape2_side2.Text, (bool)check_tape2_side2.IsChecked, cass_22, postfix_22);

            // Clean the fields for the next entry
            tb_reg_rc_id.Clear();
            tb_reg_gametitle.Clear();
            tb_reg_year.Clear();
            cb_reg_loader.SelectedValue = 0;
            cb_reg_publisher.SelectedValue = 0;
            fn_reg_docs.Clear();
            fn_reg_frontjpg.Clear();
            fn_reg_fullscan.Clear();
            fn_reg_fullscanback.Clear();
            fn_reg_extras.Clear();
            fn_tape1_side1.Clear();
            fn_tape1_side2.Clear();
            fn_tape2_side1.Clear();
            fn_tape2_side2.Clear();
            fn_cassette_tape1_side1.Clear();
            fn_cassette_tape1_side2.Clear();
            fn_cassette_tape2_side1.Clear();
            fn_cassette_tape2_side2.Clear();
            tapclean_crc_tape1_side1.Clear();
            tapclean_crc_tape1_side2.Clear();
            tapclean_crc_tape2_side1.Clear();
            tapclean_crc_tape2_side2.Clear();
            check_tape1_side1.IsChecked = false;
            check_tape1_side2.IsChecked = false;
            check_tape2_side1.IsChecked = false;
            check_tape2_side2.IsChecked = false;
            postfix_tape1_side1.Clear();
            postfix_tape1_side2.Clear();
            postfix_tape2_side1.Clear();
            postfix_tape2_side2.Clear();
            this.reg_completed.IsChecked = false;
            this.reg_skip_cc.IsChecked = false;
        }


        // Edit and overwrite past entries on the database
        private void btn_update_Click(object sender, RoutedEventArgs e)
        {
            // Returns when no game is selected. Otherwise the game id comes from tb_gameid, which
            // ShowEntry set for the current selection.
            if (gamelistbox.SelectedIndex == -1)
            {
                return;
            }

            int temp_index = (int)tb_gameid.Content;
            int temp_rcid = 0;
            int.TryParse(tb_rcid.Text, out temp_rcid);
            int temp_publ = 0;
            // A null SelectedValue means nothing is picked in the combo box, and 0 is stored.
            if (cb_publisher.SelectedValue != null)
            {
                temp_publ = (int)cb_publisher.SelectedValue;
            }
            int temp_load = 0;
            if (cb_loader.SelectedValue != null)
            {
                temp_load = (int)cb_loader.SelectedValue;
            }

            // We need to escape quotas and other possible issues
            string  temp_gametitleesc   =   MySqlHelper.EscapeString(tb_gametitle.Text);
            string  temp_gametitle1     =   tb_gametitle.Text;
            string  temp_gameyear       =   MySqlHelper.EscapeString(tb_year.Text);            
            string  temp_file_frntimg   =   MySqlHelper.EscapeString(fn_frontjpg.Text);
            string  temp_file_docs      =   MySqlHelper.EscapeString(fn_docs.Text);           
            string  temp_file_scan      =   MySqlHelper.EscapeString(fn_fullscan.Text);
            string  temp_file_scan_back =   MySqlHelper.EscapeString(fn_fullscan_back.Text);
            string  temp_file_extra     =   MySqlHelper.EscapeString(fn_extras.Text);
            string  temp_intern_cmnt    =   MySqlHelper.EscapeString(tb_internal.Text);

            int temp_completed = 0;
            int temp_skipcc = 0;

            if (check_completed.IsChecked==true)
            {
                temp_completed = 1;
            }

            if (check_skip_cc.IsChecked==true)
            {
                temp_skipcc = 1;
            }


            // Database query
            mysql_object query = new mysql_object(app_config);
            // Placeholder {5} is the game id used in WHERE. The other placeholders map to the SET
            // columns in argument order, with {10} going to is_complete and {11} to game_extras.
            query.sql_query = string.Format("UPDATE game_table SET game_title='{0}', game_publisher='{1}', game_year='{2}', game_loader='{3}', " +
            "rc_id='{4}', game_frontcover='{6}', game_docs='{7}', game_fullscan='{8}', game_fullscan_back='{9}', " +
            "game_extras='{11}', is_complete='{10}', skip_cc='{12}', internal_comment='{13}' WHERE game_id='{5}'", temp_gametitleesc, temp_publ, temp_gameyear, temp_load,
            temp_rcid, temp_index, temp_file_frntimg, temp_file_docs, temp_file_scan, temp_file_scan_back, temp_completed, temp_file_extra, temp_skipcc, temp_intern_cmnt);
            query.sql_command = new MySqlCommand(query.sql_query, query.sql_conn);
            query.sql_command.ExecuteNonQuery();
            query.disconnect();
            
            // Change the game listbox name
            string tempcmt = " ";
            // Rebuilds the list text with the same markers as db_populate_list, so the edited
            // entry looks the way it would after a reload.
            if (temp_completed == 0)
            {
                tempcmt += "*";
            }
            if (temp_intern_cmnt != "")
            {
                tempcmt += "+";
            }
            ((listbox_object)this.gamelistbox.SelectedItem).game_title = (temp_gametitle1 + " [" + temp_rcid + "]") + tempcmt;
            gamelistbox.Items.Refresh();
        }
        

        // Hotkeys
        private void keydown_handler(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Ctrl+S saves what the active tab edits: the new registration, the game update or the
            // tap update. Ctrl with keypad + or - moves through the game list, and with Left Shift
            // also held the same keys move through the tap grid instead. Only the left Ctrl and
            // Shift keys are checked.
            if (this.tabControl.SelectedItem == this.register_tab)
            {
                // Register the game.
                if ((e.Key == System.Windows.Input.Key.S) && (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl)))
                {
                    this.btn_register_click(sender, e);
                }
            }
            if (this.tabControl.SelectedItem == this.edit_tab)
            {
                // Update the game.
                if ((e.Key == System.Windows.Input.Key.S) && (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl)))
                {
                    this.btn_update_Click(sender, e);
                }
            }
            if (this.tabControl.SelectedItem == this.image_tab)
            {
                if ((e.Key == System.Windows.Input.Key.S) && (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl)))
                {
                    this.btn_update_tap(sender, e);
                }
            }
            if ((e.Key == System.Windows.Input.Key.Add) && (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) && System.Windows.Input.Keyboard.IsKeyUp(System.Windows.Input.Key.LeftShift)))
            {
                gamelistbox.SelectedIndex++;
            }
            // Decrementing is guarded at index 0, so these keys cannot move the selection to -1,
            // which would clear it.
            if ((e.Key == System.Windows.Input.Key.Subtract) && (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) && System.Windows.Input.Keyboard.IsKeyUp(System.Windows.Input.Key.LeftShift) && this.gamelistbox.SelectedIndex > 0))
            {
                gamelistbox.SelectedIndex--;
            }
            if ((e.Key == System.Windows.Input.Key.Subtract) && (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) && System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) && this.tap_grid.SelectedIndex > 0))
            {
                tap_grid.SelectedIndex--;
            }
            if ((e.Key == System.Windows.Input.Key.Add) && (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) && System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift)))
            {
                tap_grid.SelectedIndex++;
            }
        }                

        // Delete game from library
        private void btn_delete_entry_click(object sender, RoutedEventArgs e)
        {

            // After confirmation, deletes the game row and then its taps. Files that were already
            // exported are left in place. The list entry is removed at the index ShowEntry stored
            // in tb_listpos.
            if (gamelistbox.SelectedIndex == -1)
            {
                return;
            }

            if (MessageBox.Show("Are you sure you want to delete this entry?", "Delete entry", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                int index = (int)this.tb_gameid.Content;
                int listindex = (int)this.tb_listpos.Content;

                mysql_object query  =   new mysql_object(app_config);
                query.sql_query     =   string.Format("DELETE FROM {0} WHERE game_id='{1}'", "game_table", index);
                query.sql_command   =   new MySqlCommand(query.sql_query, query.sql_conn);

                query.sql_command.ExecuteNonQuery();
                query.sql_command.CommandText = string.Format("DELETE FROM taps WHERE game_id={0}",index);
                query.sql_command.ExecuteNonQuery();
                query.disconnect();

                // Empty tape selector
                this.tap_grid.Items.Clear();
                gamelistbox.Items.RemoveAt(listindex);
                gamelistbox.Items.Refresh();
            }
        }

        // Edit selected tap on the database
        private void btn_update_tap(object sender, RoutedEventArgs e)
        {
            // Tap ID - What we're editing
            int tapid     =   0;
            // A tap id of 0, from an empty or non-numeric id field, means no tap is loaded, and
            // nothing is written.
            int.TryParse(tapedit_tap_id.Text, out tapid);
            if (tapid==0)
            {
                return;
            }

            int temp_tapnum = 0;
            int temp_tapside = 0;
            int.TryParse(tapedit_tape_number.Text, out temp_tapnum);
            int.TryParse(tapedit_tape_side.Text, out temp_tapside);

            int temp_checkalways = 0;

            if (tapedit_checkalways.IsChecked==true)
            {
                temp_checkalways =  1;
            }
            else
            {
                temp_checkalways = 0;
            }

            string temp_crc32 = tapedit_crc32_tapex.Text;
            string temp_crc32_tapclean = tapedit_crc32_tapclean.Text;
            string temp_cassettescan = MySqlHelper.EscapeString(tapedit_cassettescan.Text);
            string temp_custompostfix = MySqlHelper.EscapeString(tapedit_custompostfix.Text);

            // Database query       
            mysql_object query      =   new mysql_object(app_config);
            // Only the two CRC values are bound as parameters. The escaped scan path, the postfix
            // and the numbers are formatted into the text, with {3} as the tap id in WHERE.
            query.sql_query         =   string.Format("UPDATE taps SET tape_number='{0}', side_number='{1}', always_include='{2}', tapex_crc=@tapex_crc, tapclean_crc=@tapclean_crc, cassette_scan='{4}', custom_postfix='{5}' WHERE tap_id='{3}'", temp_tapnum, temp_tapside, temp_checkalways, tapid ,temp_cassettescan, temp_custompostfix);
            query.sql_command       =   new MySqlCommand(query.sql_query, query.sql_conn);
            query.sql_command.Parameters.AddWithValue("@tapex_crc", temp_crc32);
            query.sql_command.Parameters.AddWithValue("@tapclean_crc", temp_crc32_tapclean);
            query.sql_command.ExecuteNonQuery();
            query.disconnect();

            // Update the tape selector
            tap_file temp_tap       =   (tap_file)tap_grid.SelectedItem;
            // Updates the grid's object in place instead of querying again, so only the CRCs and
            // the tape and side numbers change on screen.
            temp_tap.crc32_tapclean =   temp_crc32_tapclean;
            temp_tap.crc32_tapex    =   temp_crc32;
            temp_tap.tape_number    =   temp_tapnum;
            temp_tap.tape_side      =   temp_tapside;
            tap_grid.Items.Refresh();
        }

        /// <summary>
        /// Looks for an idx file with the same base name in the tap file's directory and records
        /// the result. For filename games\x.tap under base C:\tapes\ it checks C:\tapes\games\x.idx
        /// and stores x.idx, or stores an empty name when there is no such file. export_entry later
        /// joins that name to the tap's directory.
        /// </summary>
        private void btn_check_idx(object sender, RoutedEventArgs e)
        {
            // Tap ID - What we're editing
            int tapid = 0;
            int.TryParse(tapedit_tap_id.Text, out tapid);
            if (tapid == 0)
            {
                return;
            }

            // Database query       
            mysql_object query = new mysql_object(app_config);
            query.sql_query = "SELECT * FROM taps WHERE tap_id='" + tapid + "'";
            query.sql_command = new MySqlCommand(query.sql_query, query.sql_conn);
            query.sql_reader = query.sql_command.ExecuteReader();
            query.sql_reader.Read();
            if (query.sql_reader == null)
            {
                return;
            }

            string sourcefilename = (string)query.sql_reader["filename"];
            string sourcefile = app_config.tape_basedir + sourcefilename;
            string sourcemeta = Path.GetDirectoryName(sourcefile);
            string dir_name2 = Path.GetFileNameWithoutExtension(sourcefile);
            
            // The reader must be closed before the same command runs the UPDATE.
            query.sql_reader.Close();

            if (File.Exists(sourcemeta + "\\" + dir_name2 + ".idx"))
            {
                query.sql_command.CommandText = string.Format("UPDATE taps SET idx_filename='{0}' WHERE tap_id='{1}'", MySqlHelper.EscapeString(dir_name2) + ".idx", tapid ); ;
                query.sql_command.ExecuteNonQuery();
                ((tap_file)tap_grid.SelectedItem).idx_filename = "Yes";
            }
            else
            {
                query.sql_command.CommandText = string.Format("UPDATE taps SET idx_filename='{0}' WHERE tap_id='{1}'", "", tapid); ;
                query.sql_command.ExecuteNonQuery();
                ((tap_file)tap_grid.SelectedItem).idx_filename = "No";
            }

            query.disconnect();
            tap_grid.Items.Refresh();

        }


        // Delete selected tap from the database
        private void btn_delete_tap(object sender, RoutedEventArgs e)
        {

            // The grid index is read before the confirmation, so the row removed from the grid is
            // the one that was selected. The edit fields are cleared whether or not the user
            // confirms.
            int index = tap_grid.SelectedIndex;

            // Tap ID - What we're editing
            int tapid = 0;
            int.TryParse(tapedit_tap_id.Text, out tapid);
            if (tapid == 0)
            {
                return;
            }

            if (MessageBox.Show("Are you sure you want to delete this entry?", "Delete entry", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // Database query        
                mysql_object query      = new mysql_object(app_config);
                query.sql_query         = string.Format("DELETE FROM taps WHERE tap_id={0}", tapid);
                query.sql_command       = new MySqlCommand(query.sql_query, query.sql_conn);
                query.sql_command.ExecuteNonQuery();
                query.disconnect();
                tap_grid.Items.RemoveAt(index);

                // Empty tape selector
                this.tap_grid.SelectedIndex = -1;

                // Update tape list
                this.tap_grid.Items.Refresh();
            }
            // Erase the tape selection view
            tapedit_sha256.Clear();
            tapedit_filename.Clear();
            tapedit_filesize.Clear();
            tapedit_game_id.Clear();
            tapedit_crc32_tapclean.Clear();
            tapedit_crc32_tapex.Clear();
            tapedit_tape_number.Clear();
            tapedit_tape_side.Clear();
            tapedit_tap_id.Clear();
            tapedit_cassettescan.Clear();
            tapedit_checkalways.IsChecked = false;
        }


        // Drag and drop event handlers
        private void file_dragover(object sender, System.Windows.DragEventArgs e)
        {
            // Marks the routed drag event as handled, so the text box's built-in handlers do not
            // process it further.
            e.Handled = true;
        }

        private void file_drop(object sender, System.Windows.DragEventArgs e)
        {
            // Writes the first dropped file's path into the text box that received it, with
            // tape_basedir removed so that the stored name is relative. MySqlHelper.EscapeString
            // doubles each backslash, and the regular expression reads a doubled backslash as a
            // literal one: dropping C:\tapes\games\x.tap with base C:\tapes\ leaves games\x.tap.
            // The match ignores case, and any further dropped files are ignored.
            TextBox textbox = (TextBox)sender;
            string targetpath = app_config.tape_basedir;
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                var files       = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
                var temp_files  = Regex.Replace(files[0], MySqlHelper.EscapeString(targetpath), "", RegexOptions.IgnoreCase);
                textbox.Text = temp_files;
                
            }
        }

        // Reload games from DB. Use this when adding new games by hand using mysqlworkbench.
        private void btn_reload_list_click(object sender, RoutedEventArgs e)
        {
            // Cleared first because db_populate_list only appends.
            gamelistbox.Items.Clear();
            db_populate_list(gamelistbox);
        }

        // Add new tap to selected game
        private void btn_add_taps(object sender, RoutedEventArgs e)
        {

            // game id
            int selected_game = (int)this.tb_gameid.Content;
            // The tape number applies to both sides. A non-numeric field gives tape 0, which
            // export_entry treats as a tap without a tape number.
            int temp_tapnum   = 0;
            int.TryParse(addtape_tapenumber.Text, out temp_tapnum);

            tap_file mytap = new tap_file();
            // Side 1 and side 2 are fixed by position. The cassette names are passed escaped for
            // SQL.
            mytap.create_entry(selected_game, fn_addtape_side1.Text, temp_tapnum, 1, app_config, addtape_tapex_crc_side1.Text, addtape_tapclean_crc_side1.Text, (bool)addtape_check_side1.IsChecked, MySqlHelper.EscapeString(fn_addtape_cassette_side1.Text), addtape_postfix_side1.Text);
            mytap.create_entry(selected_game, fn_addtape_side2.Text, temp_tapnum, 2, app_config, addtape_tapex_crc_side2.Text, addtape_tapclean_crc_side2.Text, (bool)addtape_check_side2.IsChecked, MySqlHelper.EscapeString(fn_addtape_cassette_side2.Text), addtape_postfix_side2.Text);

            // Clean the fields for the next entry          
            addtape_check_side1.IsChecked = false;
            addtape_check_side2.IsChecked = false;

            // Tape selection box contents
            mysql_object query = new mysql_object(app_config);
            // The grid is rebuilt from the database so that the new taps appear with the ids the
            // database assigned.
            query.sql_query = string.Format("SELECT * FROM taps WHERE game_id='{0}' ORDER BY filename", selected_game);
            query.sql_command = new MySqlCommand(query.sql_query, query.sql_conn);
            query.sql_reader = query.sql_command.ExecuteReader();
            tap_grid.Items.Clear();
            while (query.sql_reader.Read())
            {
                string temp_idxpresent;
                if ((string)query.sql_reader["idx_filename"]=="")
                {
                    temp_idxpresent = "No";
                }
                else
                {
                    temp_idxpresent = "Yes";
                }
                int    temp_tap_id      =   (int)query.sql_reader["tap_id"];
                string temp_filename    =   (string)query.sql_reader["filename"];
                long   temp_filesize    =   (int)query.sql_reader["filesize"];
                int    temp_tape_number =   (int)query.sql_reader["tape_number"];
                int    temp_tape_side   =   (int)query.sql_reader["side_number"];
                string temp_tapex_crc   =   (string)query.sql_reader["tapex_crc"];
                string temp_tapclean_crc = (string)query.sql_reader["tapclean_crc"];
                int temp_always_include =   (int)query.sql_reader["always_include"];
                string temp_cst_scan    =   (string)query.sql_reader["cassette_scan"];
                tap_grid.Items.Add(new tap_file(temp_tap_id, temp_filename, temp_idxpresent, temp_filesize, temp_tape_number, temp_tape_side, temp_tapex_crc, temp_tapclean_crc, temp_always_include, temp_cst_scan));
            }



            query.disconnect();
            fn_addtape_side1.Clear();
            fn_addtape_side2.Clear();
            addtape_tapex_crc_side1.Clear();
            addtape_tapex_crc_side2.Clear();
            addtape_tapclean_crc_side1.Clear();
            addtape_tapclean_crc_side2.Clear();
            fn_addtape_cassette_side1.Clear();
            fn_addtape_cassette_side2.Clear();
            tap_grid.Items.Refresh();
        }

        private void btn_add_loader_Click(object sender, RoutedEventArgs e)
        {
            // Adds a loader name unless it is empty or already present, and reports either outcome
            // in label_regmessage. The @loader_name parameter added for the duplicate check stays
            // on the command and is reused by the INSERT, whose third column is set to an empty
            // string.
            if (new_loader.Text != "")
            {
                mysql_object query = new mysql_object(app_config);
                query.sql_query = "SELECT * FROM loaders WHERE loader_name=@loader_name";
                query.sql_command = new MySqlCommand(query.sql_query, query.sql_conn);
                query.sql_command.Parameters.AddWithValue("@loader_name", new_loader.Text);
                query.sql_reader = query.sql_command.ExecuteReader();
                if (query.sql_reader.HasRows)
                {
                    query.sql_reader.Close();
                    query.disconnect();
                    label_regmessage.Content = "There already is a loader named " + new_loader.Text + " in the loader list.";
                }
                else
                {
                    query.sql_reader.Close();
                    query.sql_command.CommandText = "INSERT INTO loaders VALUES (DEFAULT, @loader_name, '')";
                    query.sql_command.ExecuteNonQuery();

                    // Refilling a combo box resets its selection, so the three indices are saved
                    // and restored by position. They point at the same entries only if the order
                    // of the items before them has not changed.
                    int temp_reg_loader_select = cb_reg_loader.SelectedIndex;
                    int temp_loader_select = cb_loader.SelectedIndex;
                    int temp_combobox_selectedit = combobox_loaderedit.SelectedIndex;
                    query.populate_loaderlist(query, cb_reg_loader);
                    query.populate_loaderlist(query, cb_loader);
                    query.populate_loaderlist(query, combobox_loaderedit);
                    if (temp_reg_loader_select >= 0)
                    {
                        cb_reg_loader.SelectedIndex = temp_reg_loader_select;
                    }

                    if (temp_loader_select >= 0)
                    {
                        cb_loader.SelectedIndex = temp_loader_select;
                    }
                    if (temp_combobox_selectedit >= 0)
                    {
                        combobox_loaderedit.SelectedIndex = temp_combobox_selectedit;
                    }

                    query.disconnect();
                    label_regmessage.Content = "Loader " + new_loader.Text + " added to the loader list.";
                }

            }

            new_loader.Clear();

        }

        private void btn_add_publisher_Click(object sender, RoutedEventArgs e)
        {
            if (new_publisher.Text != "")
            {
                // The publisher name is escaped into the SQL text rather than bound as a
                // parameter. The check and the insert both use the same escaped text.
                mysql_object query = new mysql_object(app_config);
                query.sql_query = string.Format("SELECT * FROM publishers WHERE publisher='{0}'", MySqlHelper.EscapeString(new_publisher.Text));
                query.sql_command = new MySqlCommand(query.sql_query, query.sql_conn);
                query.sql_reader = query.sql_command.ExecuteReader();

                if (query.sql_reader.HasRows)
                {
                    query.sql_reader.Close();
                    query.disconnect();
                    label_regmessage.Content = "There already is a publisher named " + new_publisher.Text + " in the publisher list.";
                }
                else
                {
                    query.sql_reader.Close();
                    query.sql_command.CommandText = string.Format("INSERT INTO publishers VALUES (DEFAULT, '{0}')", MySqlHelper.EscapeString(new_publisher.Text));
                    query.sql_command.ExecuteNonQuery();                    

                    // Selections are saved and restored by position, as for loaders, because
                    // refilling resets them.
                    int temp_reg_publisher_select   = cb_reg_publisher.SelectedIndex;
                    int temp_publisher_select       = cb_publisher.SelectedIndex;
                    int temp_publisher_selectedit   = combobox_publisheredit.SelectedIndex;
                    query.populate_publisherlist(query, cb_publisher);
                    query.populate_publisherlist(query, cb_reg_publisher);
                    query.populate_publisherlist(query, combobox_publisheredit);
                    if (temp_reg_publisher_select >= 0) 
                    {
                        cb_reg_publisher.SelectedIndex = temp_reg_publisher_select;
                    }

                    if (temp_publisher_select >= 0)
                    {
                        cb_publisher.SelectedIndex = temp_publisher_select;
                    }
                    if (temp_publisher_selectedit >= 0)
                    {
                        combobox_publisheredit.SelectedIndex = temp_publisher_selectedit;
                    }
                        
                    query.disconnect();
                        
                    label_regmessage.Content = "Publisher " + new_publisher.Text + " added to the publisher list.";
                }
            }

            new_publisher.Clear();
        }

        private void btn_export_selected_Click(object sender, RoutedEventArgs e)
        {
            if (gamelistbox.SelectedIndex == -1)
            {
                return;
            }
            // export_db 0: files are copied but nothing is queued for the SQLite database, and
            // errorlog.txt is not cleared first.
            export_entry((int)this.tb_gameid.Content, 0);

        }

        // Background worker subs for export all - Let's move things to the background or else the awkward windows "freeze"-effect
        private void btn_export_all_Click(object sender, RoutedEventArgs e)
        {
            // Starts the full export on the worker after confirmation and disables the export
            // buttons until worker_completed enables them again. RunWorkerAsync would throw if the
            // worker were already busy.
            if (MessageBox.Show("Are you sure you want to export ALL entries?", "Export entries", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                return;
            }
            worker.RunWorkerAsync();
            btn_cancel.IsEnabled = true;
            btn_export_all.IsEnabled = false;
            btn_export_selected.IsEnabled = false;
        }

        private void btn_export_valvivel_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Unless you are VALVIVEL and know what you're doing\r\n"+ 
                                "do this at your own goddamn risk. Are you sure?", "Export entries", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                return;
            }
            // Mode 2 turns on the _aN collision naming in export_entry for this run only;
            // worker_completed sets the mode back to 1.
            app_config.valvivel_ocdmode = "2";
            worker.RunWorkerAsync();
            btn_cancel.IsEnabled = true;
            btn_export_all.IsEnabled = false;
            valvivel_button.IsEnabled = false;
            btn_export_selected.IsEnabled = false;
        }

        void worker_progressupdate(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises this on the UI thread, so the progress bar can be set
            // directly.
            this.progressbar.Value = e.ProgressPercentage;
        }
        void worker_completed(object sender, RunWorkerCompletedEventArgs e)
        {
            btn_cancel.IsEnabled = false;
            btn_export_all.IsEnabled = true;
            btn_export_selected.IsEnabled = true;
            // Runs after both completion and cancellation. Only a mode-2 run, started by the
            // valvivel button, enables that button again and returns the mode to 1.
            if (app_config.valvivel_ocdmode == "2")
            {
                valvivel_button.IsEnabled = true;
                app_config.valvivel_ocdmode = "1";
            }
        }
        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            // CancelAsync only sets CancellationPending. worker_export_all checks it after each
            // game finishes, so the current game's files are still completed.
            if (worker.IsBusy)
            {
                worker.CancelAsync();
            }
        }

        /// <summary>
        /// Exports every game and can rebuild gamedb.sqlite. It deletes errorlog.txt, recreates the
        /// SQLite file with empty games and taps tables when create_db is 1, reads all game ids
        /// sorted by title and calls export_entry for each one, with export_db set so that rows are
        /// queued. The queued rows are inserted only after the loop, so a cancelled run returns
        /// with the SQLite tables created but empty.
        /// </summary>
        private void worker_export_all(object myobject, DoWorkEventArgs myargs)
        {
            BackgroundWorker worker = myobject as BackgroundWorker;

            int create_DB   =   0; // Flag for creating the results in DB

            // Remove final .sqlite and errorlog.txt:
            if (File.Exists(app_config.sqlite_dir + "errorlog.txt"))
            {
                File.Delete(app_config.sqlite_dir + "errorlog.txt");
            }
            
            if (app_config.create_db == "1")
            {
                // Re-create the final database
                if (File.Exists(app_config.sqlite_dir + "gamedb.sqlite"))
                {
                    File.Delete(app_config.sqlite_dir + "gamedb.sqlite");
                }

                // Make sure that the folder exists
                if (!Directory.Exists(app_config.sqlite_dir ))
                {
                    Directory.CreateDirectory(app_config.sqlite_dir);
                }

                // Create new database file.
                using (SQLiteConnection connection = new SQLiteConnection(string.Format("Data source={0};version=3", app_config.sqlite_dir + "gamedb.sqlite")))
                {
                    connection.Open();

                    // games ignores a second row with the same id instead of failing. taps has a
                    // plain UNIQUE tap_id, so a duplicate tap id makes its insert throw.
                    using (SQLiteCommand command = new SQLiteCommand("CREATE TABLE games (id INTEGER UNIQUE ON CONFLICT IGNORE, game_title VARCHAR (512), game_year VARCHAR (4), game_publisher VARCHAR (512), game_path VARCHAR (512), game_loader VARCHAR (512));", connection))
                    {
                        command.ExecuteNonQuery();
                        command.CommandText = "CREATE TABLE taps (tap_id INTEGER UNIQUE, game_id INTEGER, filename VARCHAR (512), filesize INTEGER, sha256 VARCHAR (64), cassette_scan VARCHAR (512), tape_index INTEGER, side_index INTEGER, side_postfix VARCHAR (512));";
                        command.ExecuteNonQuery();
                    }
                }               
                create_DB = 1;
            }              

            List<int> game_requests = new List<int>();          


            // Query all game ids, then export as they'll all dumped into archive with the same method as selecting 1 to export, alphabetized.
            mysql_object query  =   new mysql_object(app_config);
            query.sql_query     =   "SELECT * FROM game_table ORDER BY game_title";
            query.sql_command   =   new MySqlCommand(query.sql_query, query.sql_conn);
            query.sql_reader    =   query.sql_command.ExecuteReader();
            while (query.sql_reader.Read())
            {
                game_requests.Add((int)query.sql_reader["game_id"]);
            }
            query.disconnect();

            // Flush out the queries
            query_compilation_games.Clear();
            // The lists are fields and would otherwise still hold rows from an earlier run; the
            // selected-game export never adds to them.
            query_compilation_taps.Clear();

            // Invoke export
            for (int e = 0; e < game_requests.Count(); e++)
            {
                // Percentage counter
                worker.ReportProgress((int)(100d / (game_requests.Count() - 1) * e));

                // Progress for game index e is reported just before this call as 100/(n-1)*e; with
                // 5 games the values are 0, 25, 50, 75 and 100.
                export_entry(game_requests[e], create_DB);

                // Cancel
                if (worker.CancellationPending == true)
                {
                    // Setting Cancel makes RunWorkerCompleted report the run as cancelled. The bar
                    // is reset to 0 and the SQLite inserts are skipped.
                    myargs.Cancel = true;
                    worker.ReportProgress(0);
                    return;
                }

            }

            // 0% if export is completed successfully.
            worker.ReportProgress(0);

            if (create_DB == 1)
            {              

                string database_file = app_config.sqlite_dir + "gamedb.sqlite";
                using (SQLiteConnection connection = new SQLiteConnection("Data source=" + database_file + ";version=3"))
                {
                    connection.Open();
                    // Each table is filled inside one transaction, so all of its rows are
                    // committed at once instead of one commit per insert. Games are committed
                    // before taps.
                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {

                        using (SQLiteCommand command = connection.CreateCommand())
                        {
                            command.Transaction = transaction;
                            
                            for (int i = 0; i < query_compilation_games.Count(); i++)
                            {
                                command.CommandText = query_compilation_games[i]._query;
                                command.Parameters.AddWithValue("@id", query_compilation_games[i]._id);
                                command.Parameters.AddWithValue("@game_title", query_compilation_games[i]._game_title);
                                command.Parameters.AddWithValue("@game_year", query_compilation_games[i]._game_year);
                                command.Parameters.AddWithValue("@game_publisher", query_compilation_games[i]._game_publisher);
                                command.Parameters.AddWithValue("@game_path", query_compilation_games[i]._destination_dir);
                                command.Parameters.AddWithValue("@game_loader", query_compilation_games[i]._loader);
                                command.ExecuteNonQuery();
                            }
                            transaction.Commit();

                        }
                    }

                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        using (SQLiteCommand tapcommand = connection.CreateCommand())
                        {
                            tapcommand.Transaction = transaction;

                            for (int i = 0; i < query_compilation_taps.Count(); i++)
                            {
                                tapcommand.CommandText = query_compilation_taps[i]._query;                               
                                tapcommand.Parameters.AddWithValue("@tap_id", query_compilation_taps[i]._tap_id);
                                tapcommand.Parameters.AddWithValue("@game_id", query_compilation_taps[i]._game_id);
                                tapcommand.Parameters.AddWithValue("@filename", query_compilation_taps[i]._filename);
                                tapcommand.Parameters.AddWithValue("@filesize", query_compilation_taps[i]._filesize);
                                tapcommand.Parameters.AddWithValue("@sha256", query_compilation_taps[i]._sha256);
                                tapcommand.Parameters.AddWithValue("@cassette_scan", query_compilation_taps[i]._cassette_db_name);
                                tapcommand.Parameters.AddWithValue("@tape_number", query_compilation_taps[i]._tape_index);
                                tapcommand.Parameters.AddWithValue("@tape_side", query_compilation_taps[i]._side_index);
                                tapcommand.Parameters.AddWithValue("@side_postfix", query_compilation_taps[i]._side_postfix);
                                tapcommand.ExecuteNonQuery();
                            }
                            transaction.Commit();

                        }
                    }
                }
            }            
        } 
               
        // Check side/tape definition enable box
        private void check_side_definitions_Checked(object sender, RoutedEventArgs e)
        {
            // export_entry reads define_sides on each call, so toggling the box changes the naming
            // scheme from the next game exported onward.
            app_config.define_sides = "1";
        }

        private void check_side_definitions_Unchecked(object sender, RoutedEventArgs e)
        {
            app_config.define_sides = "0";
        }

        private void loadername_edit(object sender, SelectionChangedEventArgs e)
        {
            // Copies the chosen loader's name into the text box, where button_changeloader_Click
            // compares the edited text with the original.
            if (combobox_loaderedit.SelectedIndex != -1)
            {
                object temp_loadercombo = combobox_loaderedit.SelectedItem;                        
                textbox_loaderedit.Text = ((loader_object)temp_loadercombo).loader_name;
            }                    
        }

        private void publisher_edit(object sender, SelectionChangedEventArgs e)
        {
            if (combobox_publisheredit.SelectedIndex != -1)
            {
                object temp_publishercombo = combobox_publisheredit.SelectedItem;
                textbox_publisheredit.Text = ((publisher_object)temp_publishercombo).publisher_name;
            }          
        }

        // Delete loader
        private void button_deleteloader_Click(object sender, RoutedEventArgs e)
        {
            // Deletes the selected loader after two confirmations and sets game_loader to 0 on
            // every game that used it; export_entry names such loaders Unknown. The three loader
            // combo boxes are refilled without restoring their selections.
            if (combobox_loaderedit.SelectedItem == null)
            {
                return;
            }
            object temp_loadercombo = combobox_loaderedit.SelectedItem;
            int temp_loaderlistid = ((loader_object)temp_loadercombo).loader_id;
            string loadercheck = ((loader_object)temp_loadercombo).loader_name;
            if (MessageBox.Show("Are you sure you want to delete this loader?\r\nThis can NOT be undone and will reset loader entry for all tapes using it.", "Delete loader?", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
            {
                return;
            }
            else
            {
                if (MessageBox.Show("Are you REALLY sure?", "Last Chance!", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                {
                    return;
                }
                else
                {
                    mysql_object query = new mysql_object(app_config);
                    query.sql_query = string.Format("DELETE FROM loaders WHERE loader_id={0}", ((loader_object)temp_loadercombo).loader_id);
                    query.sql_command = new MySqlCommand(query.sql_query, query.sql_conn);
                    query.sql_command.ExecuteNonQuery();
                    query.sql_command.CommandText = string.Format("UPDATE game_table SET game_loader=0 WHERE game_loader={0}", temp_loaderlistid);
                    query.sql_command.ExecuteNonQuery();
                    query.populate_loaderlist(query, cb_loader);
                    query.populate_loaderlist(query, cb_reg_loader);
                    query.populate_loaderlist(query, combobox_loaderedit);
                    query.disconnect();
                    textbox_loaderedit.Text = "";
                    label_regmessage.Content = "Loader " + loadercheck + " deleted from the loader list.";
                }
            }
        }
        
        // Delete publisher
        private void button_deletepublisher_Click(object sender, RoutedEventArgs e)
        {
            // Deletes the selected publisher after two confirmations and sets game_publisher to 0
            // on its games. When the export join then finds no publisher row, the folder name
            // shows an empty publisher, as in Title_(1985_)_[7].
            if (combobox_publisheredit.SelectedItem == null)
            {
                return;
            }
            object temp_publishercombo = combobox_publisheredit.SelectedItem;
            int temp_publisherlistid = ((publisher_object)temp_publishercombo).publisher_id;
            string publishercheck = ((publisher_object)temp_publishercombo).publisher_name;

            if (MessageBox.Show("Are you sure you want to delete this publisher?\r\nThis can NOT be undone and will reset publisher entry for all tapes using it.", "Delete publisher?", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
            {
                return;
            }
            else
            {
                if (MessageBox.Show("Are you REALLY sure?", "Last Chance!", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                {
                    return;
                }
                else
                {
                    mysql_object query = new mysql_object(app_config);
                    query.sql_query = string.Format("DELETE FROM publishers WHERE publisher_id={0}", temp_publisherlistid);
                    query.sql_command = new MySqlCommand(query.sql_query, query.sql_conn);
                    query.sql_command.ExecuteNonQuery();
                    query.sql_command.CommandText = string.Format("UPDATE game_table SET game_publisher=0 WHERE game_publisher={0}", temp_publisherlistid);
                    query.sql_command.ExecuteNonQuery();
                    query.populate_publisherlist(query, cb_publisher);
                    query.populate_publisherlist(query, cb_reg_publisher);
                    query.populate_publisherlist(query, combobox_publisheredit);
                    query.disconnect();
                    textbox_publisheredit.Text = "";
                    label_regmessage.Content = "Publisher " + publishercheck + " deleted from the publisher list.";
                }
            }
        }


        // Change the name of loader
        private void button_changeloader_Click(object sender, RoutedEventArgs e)
        {
            // Renames the selected loader when the new text is not empty, differs from the old
            // name and is not already taken. The @loader_name parameter bound for the duplicate
            // search holds the new name and is reused by the UPDATE; the loader id is formatted
            // into the text.
            if (combobox_loaderedit.SelectedItem == null)
            {
                return;
            }
            object temp_loadercombo = combobox_loaderedit.SelectedItem;
            int temp_loaderlistid = ((loader_object)temp_loadercombo).loader_id;

            string loadertemp = textbox_loaderedit.Text;
            string loadercheck = ((loader_object)temp_loadercombo).loader_name;                     

            if (loadertemp != "" && loadertemp != loadercheck)
            {
                // Search for the existing loader name
                mysql_object query = new mysql_object(app_config);
                query.sql_query = "SELECT * FROM loaders WHERE loader_name=@loader_name";
                query.sql_command = new MySqlCommand(query.sql_query, query.sql_conn);
                query.sql_command.Parameters.AddWithValue("@loader_name", loadertemp);
                query.sql_reader = query.sql_command.ExecuteReader();
                if (query.sql_reader.HasRows)
                {
                    query.sql_reader.Close();
                    query.disconnect();
                    label_regmessage.Content = "There already is a loader named " + loadertemp + " in the loader list.";
                    return;
                }                
                else
                {
                    query.sql_reader.Close();
                    query.sql_command.CommandText = string.Format("UPDATE loaders SET loader_name=@loader_name WHERE loader_id={0}", temp_loaderlistid);
                    query.sql_command.ExecuteNonQuery();
                    int temp_combobox_selectedit = combobox_loaderedit.SelectedIndex;
                    int temp_loader_select = cb_loader.SelectedIndex;
                    int temp_reg_loader_select = cb_reg_loader.SelectedIndex;
                    query.populate_loaderlist(query, cb_reg_loader);
                    query.populate_loaderlist(query, cb_loader);
                    query.populate_loaderlist(query, combobox_loaderedit);

                    if (temp_combobox_selectedit >= 0)
                    {
                        combobox_loaderedit.SelectedIndex = temp_combobox_selectedit;
                    }

                    if (temp_reg_loader_select >= 0)
                    {
                        cb_reg_loader.SelectedIndex = temp_reg_loader_select;
                    }

                    if (temp_loader_select >= 0)
                    {
                        cb_loader.SelectedIndex = temp_loader_select;
                    }

                    query.disconnect();
                    label_regmessage.Content = "Loader " + loadercheck + " renamed to " + loadertemp + ".";
                }
            }
        }

        // Change the name of publisher
        private void button_changepublisher_Click(object sender, RoutedEventArgs e)
        {
            // Renames the selected publisher under the same rules as loaders. The @publisher
            // parameter from the duplicate search carries the new name into the UPDATE, and the
            // saved combo box indices are restored by position.
            if (combobox_publisheredit.SelectedItem == null)
            {
                return;
            }
            object temp_publishercombo = combobox_publisheredit.SelectedItem;
            int temp_publisherlistid = ((publisher_object)temp_publishercombo).publisher_id;

            string publishertemp = textbox_publisheredit.Text;
            string publishercheck = ((publisher_object)temp_publishercombo).publisher_name;

            if (publishertemp != "" && publishertemp != publishercheck)
            {
                // Search for the existing publisher name
                mysql_object query = new mysql_object(app_config);
                query.sql_query = "SELECT * FROM publishers WHERE publisher=@publisher";
                query.sql_command = new MySqlCommand(query.sql_query, query.sql_conn);
                query.sql_command.Parameters.AddWithValue("@publisher", publishertemp);
                query.sql_reader = query.sql_command.ExecuteReader();
                if (query.sql_reader.HasRows)
                {
                    query.sql_reader.Close();
                    query.disconnect();
                    label_regmessage.Content = "There already is a publisher named " + publishertemp + " in the publisher list.";
                    return;
                }
                else
                {
                    query.sql_reader.Close();
                    query.sql_command.CommandText = string.Format("UPDATE publishers SET publisher=@publisher WHERE publisher_id={0}", temp_publisherlistid);
                    query.sql_command.ExecuteNonQuery();
                    int temp_combobox_selectedit = combobox_publisheredit.SelectedIndex;
                    int temp_publisher_select = cb_publisher.SelectedIndex;
                    int temp_reg_publisher_select = cb_reg_publisher.SelectedIndex;
                    query.populate_publisherlist(query, cb_reg_publisher);
                    query.populate_publisherlist(query, cb_publisher);
                    query.populate_publisherlist(query, combobox_publisheredit);

                    if (temp_combobox_selectedit >= 0)
                    {
                        combobox_publisheredit.SelectedIndex = temp_combobox_selectedit;
                    }

                    if (temp_reg_publisher_select >= 0)
                    {
                        cb_reg_publisher.SelectedIndex = temp_reg_publisher_select;
                    }

                    if (temp_publisher_select >= 0)
                    {
                        cb_publisher.SelectedIndex = temp_publisher_select;
                    }

                    query.disconnect();
                    label_regmessage.Content = "Publisher " + publishercheck + " renamed to " + publishertemp + ".";
                }
            }

        }
    }
}
