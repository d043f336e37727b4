/*
 * Holds plain record classes for games, tap files and lookup lists, a string-only configuration
 * bag, and a MySQL helper. The main path is tap_file.create_entry. It resolves a tap file under
 * tape_basedir and reads its size and SHA-256. It then picks up a sibling .idx name and checksums
 * from a sibling .txt, maps tape and side according to define_sides, and inserts one row into the
 * taps table through a fresh mysql_object that it disconnects afterwards. mysql_object opens its
 * connection in its constructor, and its populate methods reuse the caller-assigned sql_command to
 * fill WPF combo boxes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.IO;
using System.Security.Cryptography;
using MySql.Data.MySqlClient;

public class game_queries {
	
	public string _query;
	public string _id;
	public string _game_title;
	public string _game_year;
	public string _game_publisher;
	public string _destination_dir;
	public string _loader;

	public game_queries(string in_query, string in_id, string in_game_title, string in_game_year, string in_game_publisher, string in_destination_dir, string in_loader) {
		_query = in_query;
		_id = in_id;
		_game_title = in_game_title;
		_game_year = in_game_year;
		_game_publisher = in_game_publisher;
		_destination_dir = in_destination_dir;
		_loader = in_loader;
	}

}

public class tap_queries {
	public string _query;
	public int _tap_id;
	public int _game_id;
	public string _filename;
	public int _filesize;
	public string _sha256;
	public string _cassette_db_name;
	public int _tape_index;
	public int _side_index;
	public string _side_postfix;

	public tap_queries(string in_query, int in_tap_id, int in_game_id, string in_filename, int in_filesize, string in_sha256, string in_cassette_db_name, int in_tape_index, int in_side_index, string in_side_postfix) {
		_query = in_query;
		_tap_id = in_tap_id;
		_game_id = in_game_id;
		_filename = in_filename;
		_filesize = in_filesize;
		_sha256 = in_sha256;
		_cassette_db_name = in_cassette_db_name;
		_tape_index = in_tape_index;
		_side_index = in_side_index;
		_side_postfix = in_side_postfix;
	}

}

public class copy_filename {

	public int tap_id;
	public string game_title;
	public int game_tape;
	public int game_side;
	public string game_crc;
	public string game_loader;
	public string source_file;
	public string source_idx;
	public string cassette_scan;
	public int unique;
	public string postfix;
	public int tape_filesize;
	public string tape_sha256;

	public copy_filename(int in_tap_id, string in_game_title, int in_game_tape, int in_game_side, string in_game_crc, string in_game_loader, string in_source_file, string in_source_idx, string in_cassette_scan, int in_unique, string in_postfix, int in_filesize, string in_sha256) {
		tap_id = in_tap_id;
		game_title = in_game_title;
		game_tape = in_game_tape;
		game_side = in_game_side;
		game_crc = in_game_crc;
		game_loader = in_game_loader;
		source_file = in_source_file;
		source_idx = in_source_idx;
		cassette_scan = in_cassette_scan;
		unique = in_unique;
		postfix = in_postfix;
		tape_filesize = in_filesize;
		tape_sha256 = in_sha256;
	}

}

/// <summary>
/// One row of the taps table, with properties so it can be bound in the UI; create_entry fills
/// these properties and writes them to the database.
/// </summary>
public class tap_file {

	public int tap_id { get; set; }
	public int game_id { get; set; }
	public string filename { get; set; }
	public string idx_filename { get; set; }
	public long filesize { get; set; }
	public string sha256 { get; set; }
	public int tape_number { get; set; }
	public int tape_side { get; set; }
	public int always_include { get; set; }
	public string crc32_tapex { get; set; }
	public string crc32_tapclean { get; set; }
	public string cassette_scan { get; set; }

	public tap_file() {
	}
	
	public tap_file(int in_tap_id, string in_filename, string in_idx_filename, long in_filesize, int in_tape_number, int in_tape_side, string in_crc32_tapex, string in_crc32_tapclean, int in_alwaysinclude, string in_cassette_scan) {
		
		tap_id = in_tap_id;
		// Only the file-name part is kept, so "C:\tapes\a.tap" becomes "a.tap"; create_entry
		// instead stores tap_filename exactly as passed.
		filename = System.IO.Path.GetFileName(in_filename);
		idx_filename = in_idx_filename;
		filesize = in_filesize;
		tape_number = in_tape_number;
		tape_side = in_tape_side;
		crc32_tapex = in_crc32_tapex;
		crc32_tapclean = in_crc32_tapclean;
		always_include = in_alwaysinclude;
		cassette_scan = in_cassette_scan;
		
	}
	
	/// <summary>
	/// Hashes the whole file and returns lowercase hex with no separators (64 characters);
	/// BitConverter produces "AB-CD-...", hence the dash removal.
	/// </summary>
	private string generate_sha256 (string file_path) {
		string return_value = "";
		using (FileStream stream = File.OpenRead(file_path)) {
			var SHA = SHA256.Create();
			return_value = BitConverter.ToString(SHA.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
		}
		return return_value;
	}
	
	/// <summary>
	/// Resets every property except tap_id, so a reused instance carries no values from an earlier
	/// entry into the next insert.
	/// </summary>
	private void clear_entry() {
		game_id = 0;
		filename = null;
		idx_filename = null;
		filesize = 0;
		sha256 = null;
		tape_number = 0;
		tape_side = 0;
		always_include = 0;
		crc32_tapex = null;
		crc32_tapclean = null;
		cassette_scan = null;
	}
	
	/// <summary>
	/// Does nothing, with no row and no exception, when the file does not exist; last_id becomes
	/// game_id and postfix is only written to the database, not kept on the object.
	/// </summary>
	public void create_entry(int last_id, string tap_filename, int tape, int side, configuration app_config, string crc_tapex, string crc_tapclean, Boolean alwaysinclude, string cassette, string postfix) {
		
		// Plain concatenation, so tape_basedir must end with a separator: "D:\tapes\" +
		// "games\x.tap" gives "D:\tapes\games\x.tap".
		string file = app_config.tape_basedir + tap_filename;
		string file_path = System.IO.Path.GetDirectoryName(file);
		string file_name = System.IO.Path.GetFileNameWithoutExtension(file);
		
		string str_crc32_tapex = "";
		string str_crc32_tapclean = "";
		
		if (File.Exists(file)) {
			
			clear_entry();
			
			game_id = last_id;
			filename = tap_filename;
			filesize = new FileInfo(file).Length;
			
			// The sidecar must share the tap file's directory and base name; only its file name is
			// stored, not its path.
			if (File.Exists(file_path + "\\" + file_name + ".idx")) {
				idx_filename = System.IO.Path.GetFileNameWithoutExtension(file) + ".idx";
			}
			
			if (File.Exists(file_path + "\\" + file_name + ".txt")) {
				
				using (StreamReader sr = new StreamReader(file_path + "\\" + file_name + ".txt")) {
					// Lines are read as "key: value" split on ':'. Reaching "Magic-CRC32" ends the
					// scan, so any "Final checksum" line after it is not picked up.
					while (sr.Peek() >= 0) {
						string[] values = sr.ReadLine().Split(':');
						if (values[0].Trim() == "Final checksum") { str_crc32_tapex = values[1].Trim(); }
						if (values[0].Trim() == "Magic-CRC32") { 
							// The "(tapclean "compatible")" marker is removed so only the checksum
							// text remains.
							values[1] = values[1].Replace("(tapclean \"compatible\")", "");
							str_crc32_tapclean = values[1].Trim(); 
							break;
						}
					}
				}
			
			}
			
			sha256 = generate_sha256(file);
			
			// With define_sides "1", tape and side are kept as given. Otherwise tape_number is 0
			// and sides run on across tapes: tape 2 side 1 becomes side 3, while tape 1 side 2
			// stays side 2.
			if (app_config.define_sides == "1") {
				tape_number = tape;
				tape_side = side;
			} else {
				tape_side = side;
				if (tape == 2) { tape_side += 2; }
				tape_number = 0;
			}
			
			if (alwaysinclude == true) {
				always_include = 1;
			} else {
				always_include = 0;
			}
			
			// A non-empty argument wins over the .txt value; if both are empty, the stored CRC is
			// "".
			if (crc_tapex != "") { crc32_tapex = crc_tapex; } else { crc32_tapex = str_crc32_tapex; }
			if (crc_tapclean != "") { crc32_tapclean = crc_tapclean; } else { crc32_tapclean = str_crc32_tapclean; }
			cassette_scan = cassette;
			
			// Each call opens its own connection; if it cannot connect, the constructor ends the
			// process.
			mysql_object mysql = new mysql_object(app_config);
			
			// Positional insert, so it depends on the taps column order; DEFAULT lets the database
			// supply the first column.
			mysql.sql_query = "INSERT INTO taps VALUES(DEFAULT, @game_id, @filename, @postfix, @idx_filename, @tape_number, @tape_side, @always_include, @sha256, @filesize, @crc32_tapex, @crc32_tapclean, @cassette_scan)";
							
			mysql.sql_command = new MySqlCommand(mysql.sql_query, mysql.sql_conn);
			mysql.sql_command.Parameters.AddWithValue("@game_id", game_id);
			// Nulls are sent as empty strings, so these columns never receive NULL from this
			// method.
			mysql.sql_command.Parameters.AddWithValue("@filename", filename ?? "");
			mysql.sql_command.Parameters.AddWithValue("@postfix", postfix ?? "");
			mysql.sql_command.Parameters.AddWithValue("@idx_filename", idx_filename ?? "");
			mysql.sql_command.Parameters.AddWithValue("@tape_number", tape_number);
			mysql.sql_command.Parameters.AddWithValue("@tape_side", tape_side);
			mysql.sql_command.Parameters.AddWithValue("@always_include", always_include);
			mysql.sql_command.Parameters.AddWithValue("@sha256", sha256 ?? "");
			mysql.sql_command.Parameters.AddWithValue("@filesize", filesize);
			mysql.sql_command.Parameters.AddWithValue("@crc32_tapex", crc32_tapex ?? "");
			mysql.sql_command.Parameters.AddWithValue("@crc32_tapclean", crc32_tapclean ?? "");
			mysql.sql_command.Parameters.AddWithValue("@cassette_scan", cassette_scan ?? "");
			// The connection is released even when the insert throws; the exception still reaches
			// the caller.
			try {
				mysql.sql_command.ExecuteNonQuery();
			} finally {
				mysql.disconnect();
			}
			
		}
		
	}
	
}

/// <summary>
/// Every setting is a string, so flags are compared as text, e.g. define_sides == "1".
/// </summary>
public class configuration {

	public string mysql_server;
	public string mysql_user;
	public string mysql_database;
	public string mysql_pass;
	public string tape_basedir;
	public string tape_archivedir;
	public string define_sides;
	public string sqlite_dir;
	public string create_db;
	public string resample_dpi;
	public string autolevel_correction;
	public string ignore_jpg;
	public string enable_imagemagick;
	public string ignore_incomplete;
	public string valvivel_ocdmode;

}

public class gameentry_object {

	public int game_id { get; set; }
	public string game_title { get; set; }
	public string game_year { get; set; }
	public string game_publisher { get; set; }

	public gameentry_object(int id, string title, string year, string publisher) {
		game_id = id;
		game_title = title;
		game_year = year;
		game_publisher = publisher;
	}

}

public class publisher_object {

	public int publisher_id { get; set; }
	public string publisher_name { get; set; }
	
	public publisher_object(int id, string name) {
		publisher_id = id;
		publisher_name = name;
	}
	
}

public class loader_object {
	
	public int loader_id { get; set; }
	public string loader_name { get; set; }
	
	public loader_object(int id, string name) {
		loader_id = id;
		loader_name = name;
	}
	
}

/// <summary>
/// Same shape as publisher_object, with an id and a name.
/// </summary>
public class combobox_object {
	
	public int publisher_id { get; set; }
	public string publisher_name { get; set; }
	
	public combobox_object(int id, string name) {
		publisher_id = id;
		publisher_name = name;
	}
	
}

public class listbox_object {
	
	public int game_id { get; set; }
	public string game_title { get; set; }
	
	public listbox_object(int id, string title) {
		game_id = id;
		game_title = title;
	}
	
}

/// <summary>
/// Connection opened on construction; its command, reader and query fields are public so callers
/// build commands on sql_conn and share them with the populate methods.
/// </summary>
public class mysql_object {
	
	private string server_adr;
	private string server_username;
	private string server_database;
	private string server_password;
	
	public MySqlConnection sql_conn;
	public MySqlDataReader sql_reader;
	public MySqlCommand sql_command;
	public string sql_query;
	
	public mysql_object(configuration app_config) {
		
		// Settings left null stay null here and format as empty values in the connection string.
		if (app_config.mysql_server != null) { server_adr = app_config.mysql_server; }
		if (app_config.mysql_user != null) { server_username = app_config.mysql_user; }
		if (app_config.mysql_database != null) { server_database = app_config.mysql_database; }
		if (app_config.mysql_pass != null) { server_password = app_config.mysql_pass; }
			
		string connection = string.Format("server={0};uid={1};pwd={2};database={3};", server_adr, server_username, server_password, server_database);
		
		sql_conn = new MySqlConnection(connection);
		
		// A failed open shows an error and exits with code -1, so a constructed object always
		// holds an opened connection.
		try {
			sql_conn.Open();
		} catch {
			MessageBox.Show("Failed to connect to MySQL-server.\r\nProgram exiting.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			Environment.Exit(-1);
		}
		
	}
	
	/// <summary>
	/// Closes and disposes the connection, reader and command, so the instance cannot run further
	/// queries afterwards.
	/// </summary>
	public void disconnect() {
		
		sql_conn.Close();
		
		if (sql_conn != null) { sql_conn.Dispose(); }
		if (sql_reader != null) { sql_reader.Dispose(); }
		if (sql_command != null) { sql_command.Dispose(); }
		
	}

	/// <summary>
	/// Requires sql_command to be assigned beforehand, and mysql to be this same instance, because
	/// the loop reads mysql.sql_reader while the reader is opened on this. Rows are added as
	/// publisher_object in name order, and casts throw on NULL columns.
	/// </summary>
	public void populate_publisherlist(mysql_object mysql, ComboBox cb) {
		
		sql_query = "SELECT * FROM publishers ORDER BY publisher";
		sql_command.CommandText = sql_query;
		
		sql_reader = sql_command.ExecuteReader();
		cb.Items.Clear();

		while (mysql.sql_reader.Read()) {
			publisher_object item = new publisher_object((int)sql_reader["publisher_id"], (string)sql_reader["publisher"]);
			cb.Items.Add(item);
		}
		
		// Closing the reader frees the connection for the next command, since it allows only one
		// open reader.
		sql_reader.Close();
		
	}
	
	/// <summary>
	/// Same pattern and preconditions as populate_publisherlist, but filling loader_object items
	/// from the loaders table in loader_name order.
	/// </summary>
	public void populate_loaderlist(mysql_object mysql, ComboBox cb) {
		
		sql_query = "SELECT * FROM loaders ORDER BY loader_name";
		sql_command.CommandText = sql_query;

		sql_reader = sql_command.ExecuteReader();
		cb.Items.Clear();

		while (mysql.sql_reader.Read()) {
			loader_object item = new loader_object((int)sql_reader["loader_id"], (string)sql_reader["loader_name"]);
			cb.Items.Add(item);
		}
		
		sql_reader.Close();
		
	}
	
}
