// Stand-in for the Steam glue (the native library propulsor_glue), written for this project: Steam is a platform
// service that can't be had here. It keeps the stats, achievements and leaderboard scores that it is given, as Steam's
// servers would, and keeps the cloud files in a local folder: $PROPULSOR_CLOUD_DIR, else steam_cloud/<appId> in the
// working directory. Built by src/Game.csproj into libpropulsor_glue.so; the calls are PropulsorSteam's DllImports.
#include <cstdlib>
#include <filesystem>
#include <fstream>
#include <map>
#include <set>
#include <string>

typedef void (*DebugCallback)(int severity, const char* msg);

static std::map<std::string, int> sStats, sStored, sLeaderboards;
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

extern "C" {

void CreateSteamPropulsor(int appId)
{
	const char* dir = std::getenv("PROPULSOR_CLOUD_DIR");
	sCloud = dir ? dir : "steam_cloud/" + std::to_string(appId);
}

int InitPropulsor()
{
	std::error_code error;
	std::filesystem::create_directories(sCloud, error);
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
	Say(std::string("leaderboard ") + lbName + " " + std::to_string(score));
}

void SetAchievement(const char* id)
{
	sAchievements.insert(id);
	Say(std::string("achievement ") + id);
}

void SetStat(const char* id, int value) { sStats[id] = value; }

// The stats set so far are stored, as Steam's StoreStats uploads them
void StoreStats() { sStored = sStats; }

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

// What Steam holds, read back as its GetStat, GetAchievement and leaderboard entries give it: -1 if none
int GetStoredStat(const char* id)
{
	std::map<std::string, int>::iterator stat = sStored.find(id);
	return stat == sStored.end() ? -1 : stat->second;
}

int GetAchievement(const char* id) { return sAchievements.count(id) ? 1 : 0; }

int GetLeaderboardScore(const char* lbName)
{
	std::map<std::string, int>::iterator best = sLeaderboards.find(lbName);
	return best == sLeaderboards.end() ? -1 : best->second;
}

}
