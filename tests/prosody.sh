# Starts Debian's prosody for the Send IM jobs, with its own config and data under the folder
# given as first argument (default: a new temp folder); clients connect on a free port of
# 127.0.0.1; accounts alice@localhost (alicepass) and bob@localhost (bobpass). Source it
# (". tests/prosody.sh"): it exports JABBER_SERVER, JABBER_PORT and PROSODY_PID (kill $PROSODY_PID stops it).
PROSODY_DIR=${1:-$(mktemp -d)}
mkdir -p "$PROSODY_DIR/data" "$PROSODY_DIR/certs"
JABBER_PORT=$((20000 + RANDOM % 20000))
while (exec 3<>"/dev/tcp/127.0.0.1/$JABBER_PORT") 2>/dev/null; do JABBER_PORT=$((JABBER_PORT + 1)); done
cat > "$PROSODY_DIR/prosody.cfg.lua" <<END
run_as_root = true
pidfile = "$PROSODY_DIR/prosody.pid"
data_path = "$PROSODY_DIR/data"
log = { info = "$PROSODY_DIR/prosody.log" }
interfaces = { "127.0.0.1" }
c2s_ports = { $JABBER_PORT }
modules_enabled = { "roster", "saslauth", "disco" }
modules_disabled = { "s2s" }
c2s_require_encryption = false
allow_unencrypted_plain_auth = true
authentication = "internal_plain"
VirtualHost "localhost"
END
for account in alice bob; do
  prosodyctl --config "$PROSODY_DIR/prosody.cfg.lua" register $account localhost ${account}pass
done
prosody -F --config "$PROSODY_DIR/prosody.cfg.lua" >/dev/null 2>&1 &
PROSODY_PID=$!
export JABBER_SERVER=127.0.0.1 JABBER_PORT PROSODY_PID
for _ in $(seq 50); do (exec 3<>"/dev/tcp/127.0.0.1/$JABBER_PORT") 2>/dev/null && break; sleep 0.2; done
