#!/bin/bash
# Stand-in for Active Directory: a throw-away Samba AD domain controller (Debian's samba-ad-dc) serving
# LDAP on 127.0.0.1:389 for the realm EXAMPLE.TEST, with a few users of its own:
#   OU=Sales:   Mary Major (mary, employeeID E100), Ann Lee (ann, manager Mary)
#   OU=Support: Bob Ray (bob, manager Mary)
# each with mail, givenName, sn, displayName, employeeID, department, title and a thumbnailPhoto.
# Bind as Administrator@example.test with the password below.
#   bash stubs/samba-ad/samba-ad.sh start [folder, default /tmp/ea-samba]
#   bash stubs/samba-ad/samba-ad.sh stop  [folder]
set -e
ACTION="${1:-start}"
DIR="${2:-/tmp/ea-samba}"
PASS='Stand-in-Pass1'
BASE='DC=example,DC=test'

ldap_up() { ldapsearch -x -H ldap://127.0.0.1 -s base -b '' namingContexts >/dev/null 2>&1; }

if [ "$ACTION" = stop ]; then
    [ -f "$DIR/run/samba.pid" ] && kill "$(cat "$DIR/run/samba.pid")" 2>/dev/null || true
    exit 0
fi

if ! dpkg -s samba samba-ad-dc samba-ad-provision ldap-utils imagemagick >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends samba samba-ad-dc samba-ad-provision ldap-utils imagemagick >/dev/null
fi
ldap_up && { echo "Samba AD already answers on 127.0.0.1:389"; exit 0; }

if [ ! -f "$DIR/etc/smb.conf" ]; then
    rm -rf "$DIR"; mkdir -p "$DIR/run"
    samba-tool domain provision --realm=EXAMPLE.TEST --domain=EXAMPLE --server-role=dc --dns-backend=NONE \
        --adminpass="$PASS" --targetdir="$DIR" --option="interfaces=127.0.0.1" --option="bind interfaces only=yes" >/dev/null
    sed -i "/^\[global\]/a\\
\tserver services = ldap\\
\tldap server require strong auth = no\\
\tpid directory = $DIR/run\\
\tncalrpc dir = $DIR/run/ncalrpc\\
\twinbindd socket directory = $DIR/run/winbindd\\
\tntp signd socket directory = $DIR/run/ntp_signd\\
\tlog file = $DIR/log.%m" "$DIR/etc/smb.conf"
    NEW_USERS=1
fi

nohup samba -s "$DIR/etc/smb.conf" -F --no-process-group -M single > "$DIR/samba.log" 2>&1 &
for i in $(seq 100); do ldap_up && break; sleep 0.3; done
ldap_up || { echo "Samba AD did not start; see $DIR/samba.log"; exit 1; }

if [ -n "$NEW_USERS" ]; then
    AUTH=(-H ldap://127.0.0.1 -U Administrator --password="$PASS")
    for ou in Sales Support; do samba-tool ou create "OU=$ou,$BASE" "${AUTH[@]}" >/dev/null 2>&1; done
    add_user() { # name given surname ou title employeeID manager-dn
        samba-tool user create "$1" "$PASS" "${AUTH[@]}" --userou="OU=$4" --given-name="$2" --surname="$3" \
            --mail-address="$1@example.test" --job-title="$5" --department="$4" >/dev/null 2>&1
        convert -size 120x90 "xc:#$(printf '%06x' $((RANDOM * 256)))" "$DIR/$1.jpg"
        {
            echo "dn: CN=$2 $3,OU=$4,$BASE"; echo "changetype: modify"
            echo "replace: displayName"; echo "displayName: $2 $3"; echo "-"
            echo "replace: employeeID"; echo "employeeID: $6"; echo "-"
            echo "replace: thumbnailPhoto"; echo "thumbnailPhoto:< file://$DIR/$1.jpg"
            if [ -n "$7" ]; then echo "-"; echo "replace: manager"; echo "manager: $7"; fi
        } | ldapmodify -x -H ldap://127.0.0.1 -D "Administrator@example.test" -w "$PASS" >/dev/null
    }
    MARY="CN=Mary Major,OU=Sales,$BASE"
    add_user mary Mary Major Sales "Sales Manager" E100 ""
    add_user ann Ann Lee Sales "Account Executive" E101 "$MARY"
    add_user bob Bob Ray Support "Support Engineer" E102 "$MARY"
fi
echo "Samba AD on 127.0.0.1:389 (realm EXAMPLE.TEST, base $BASE)"
