#!/bin/sh
# Makes the sample project folder <projects folder>/<project name> from the committed SQL text
# (src/ConfigDBSchema.sql, examples/SampleProject.sql) and plant files (examples/Plant/).
# A database is one SQLite file at its .mdf path, with an empty .ldf log file beside it.
# Usage: sh examples/make-sample-project.sh <projects folder> [project name, default Sample]
set -e
repo=$(cd "$(dirname "$0")/.." && pwd)
dir="$1/${2:-Sample}"
if [ -e "$dir" ]; then echo "$dir exists already" >&2; exit 1; fi
mkdir -p "$dir/Plant"
cat "$repo/src/ConfigDBSchema.sql" "$repo/examples/SampleProject.sql" | sqlite3 "$dir/AOLConfig.mdf"
: > "$dir/AOLConfig_log.ldf"
cp "$repo"/examples/Plant/*.txt "$dir/Plant/"
echo "Made $dir"
