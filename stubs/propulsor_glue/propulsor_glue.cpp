// Stand-in for the Steam glue (the native library propulsor_glue), written for this project: Steam is a platform
// service that can't be had here. It keeps the cloud files in a local folder: $PROPULSOR_CLOUD_DIR, else
// steam_cloud/<appId> in the working directory; and keeps there, between runs as Steam's servers would, the stored
// stats (file "stats", a "name=value" line each), the achievements ("achievements", an id a line) and the best
// leaderboard scores ("leaderboards", "name=score" lines). Built by src/Game.csproj into libpropulsor_glue.so; the
// calls are PropulsorSteam's DllImports.
#include <cstdlib>
#include <filesystem>
#include <fstream>
#include <map>
#include <set>
#include <string>

typedef void (*DebugCallback)(int severity, const char* msg);

static std::map<std::string, int> sStats, sLeaderboards;
static std::set<std::string> sAchievements;
static std::string sCloud = "steam_cloud";
static DebugCallback sDebug = nullptr;

static void Say(const std::string& msg)
{
	if (sDebug) sDebug(0, msg.c_str());
}

static std::string CloudPath(const char* fileName)
{
	return sCloud + "/" + fileName;
}

static std::map<std::string, int> ReadValues(const char* fileName)
{
	std::map<std::string, int> values;
	std::ifstream file(CloudPath(fileName));
	for (std::string line; std::getline(file, line);)
	{
		std::string::size_type eq = line.rfind('=');
		if (eq != std::string::npos) values[line.substr(0, eq)] = std::atoi(line.c_str() + eq + 1);
	}
	return values;
}

static void WriteValues(const char* fileName, const std::map<std::string, int>& values)
{
	std::ofstream file(CloudPath(fileName));
	for (const std::pair<const std::string, int>& value : values) file << value.first << "=" << value.second << "\n";
}

extern "C" {

void CreateSteamPropulsor(int appId)
{
	const char* dir = std::getenv("PROPULSOR_CLOUD_DIR");
	sCloud = dir ? dir : "steam_cloud/" + std::to_string(appId);
}

// What Steam keeps of the user is had back at the start
int InitPropulsor()
{
	std::error_code error;
	std::filesystem::create_directories(sCloud, error);
	sStats = ReadValues("stats");
	sLeaderboards = ReadValues("leaderboards");
	sAchievements.clear();
	std::ifstream achievements(CloudPath("achievements"));
	for (std::string id; std::getline(achievements, id);) sAchievements.insert(id);
	return error ? -1 : 0;
}

void DestroyPropulsor() { sDebug = nullptr; }

void RunFrame() {}

void SetDebugCallback(DebugCallback callback)
{
	sDebug = callback;
	Say("propulsor_glue stand-in, cloud folder " + sCloud);
}

// As a "keep best" Steam leaderboard: a lower score does not replace a higher one
void UpdateLeaderboard(const char* lbName, int score)
{
	std::map<std::string, int>::iterator best = sLeaderboards.find(lbName);
	if (best == sLeaderboards.end() || best->second < score) sLeaderboards[lbName] = score;
	WriteValues("leaderboards", sLeaderboards);
	Say(std::string("leaderboard ") + lbName + " " + std::to_string(score));
}

void SetAchievement(const char* id)
{
	if (sAchievements.insert(id).second) std::ofstream(CloudPath("achievements"), std::ios::app) << id << "\n";
	Say(std::string("achievement ") + id);
}

void SetStat(const char* id, int value) { sStats[id] = value; }

// The stats set so far are stored, as Steam's StoreStats uploads them
void StoreStats() { WriteValues("stats", sStats); }

int GetCloudFileSize(const char* fileName)
{
	std::error_code error;
	std::uintmax_t size = std::filesystem::file_size(CloudPath(fileName), error);
	return error ? 0 : (int)size;
}

void WriteCloudFile(const char* fileName, const char* data, int size)
{
	std::ofstream(CloudPath(fileName), std::ios::binary).write(data, size);
}

int ReadCloudFile(const char* fileName, char* data, int size)
{
	std::ifstream file(CloudPath(fileName), std::ios::binary);
	file.read(data, size);
	return (int)file.gcount();
}

}
