#!/usr/bin/env python3
"""Builds src/RLACommon/Help/LicenseManager<LANG>.chm (ENUS, DE, ES), which RLACommon embeds.

One page fs_<id>.htm per topic id of EvviVan's HelpMapping<LANG> table, titled with its topic,
with an anchor named by the help key (ASHtmlHelp opens fs_<id>.htm#<key>) and an [ALIAS]/[MAP]
section so that a page opens by its context id (xchm -c <id>). Needs chmcmd (apt: fp-utils) and unshare.
Run: python3 tools/build-help.py
"""
import html, os, re, shutil, subprocess, tempfile

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
OUT = os.path.join(ROOT, "src", "RLACommon", "Help")

# language -> (LCID for the .hhp, help file title)
LANGS = {
    "ENUS": ("0x409 English (United States)", "License Manager Help"),
    "DE": ("0x407 German (Germany)", "Lizenzmanager-Hilfe"),
    "ES": ("0xc0a Spanish (Spain)", "Ayuda del administrador de licencias"),
}

# help key -> titles in ENUS, DE, ES
TITLES = {
    "setup": ("Setup", "Installation", "Instalación"),
    "first-steps": ("First steps", "Erste Schritte", "Primeros pasos"),
    "create-account": ("Create account", "Konto anlegen", "Crear cuenta"),
    "first-login": ("First login", "Erste Anmeldung", "Primer inicio de sesión"),
    "create-first-group": ("Create the first group", "Erste Gruppe anlegen", "Crear el primer grupo"),
    "concepts": ("Concepts", "Konzepte", "Conceptos"),
    "manage-tickets-detail": ("Manage tickets: details", "Tickets verwalten: Details", "Gestionar tickets: detalles"),
    "user-groups": ("User groups", "Benutzergruppen", "Grupos de usuarios"),
    "group-management": ("Group management", "Gruppenverwaltung", "Gestión de grupos"),
    "add-group": ("Add group", "Gruppe hinzufügen", "Añadir grupo"),
    "change-expire-date": ("Change expire date", "Ablaufdatum ändern", "Cambiar fecha de caducidad"),
    "create-schedule": ("Create schedule", "Zeitplan erstellen", "Crear horario"),
    "change-group-password": ("Change group password", "Gruppenpasswort ändern", "Cambiar contraseña del grupo"),
    "delete-group": ("Delete group", "Gruppe löschen", "Eliminar grupo"),
    "user-management": ("User management", "Benutzerverwaltung", "Gestión de usuarios"),
    "create-user": ("Create user", "Benutzer anlegen", "Crear usuario"),
    "lock-user": ("Lock user", "Benutzer sperren", "Bloquear usuario"),
    "unlock-user": ("Unlock user", "Benutzer entsperren", "Desbloquear usuario"),
    "user-profiles": ("User profiles", "Benutzerprofile", "Perfiles de usuario"),
    "manage-user-profiles": ("Manage user profiles", "Benutzerprofile verwalten", "Gestionar perfiles de usuario"),
    "group-profile": ("Group profile", "Gruppenprofil", "Perfil de grupo"),
    "communication-with-users": ("Communication with users", "Kommunikation mit Benutzern", "Comunicación con los usuarios"),
    "message": ("Message", "Nachricht", "Mensaje"),
    "chat": ("Chat", "Chat", "Chat"),
    "start-user-chat": ("Start user chat", "Chat mit Benutzer starten", "Iniciar chat con usuario"),
    "send-file": ("Send file", "Datei senden", "Enviar archivo"),
    "chapter-preferences": ("Chapter: Preferences", "Kapitel: Einstellungen", "Capítulo: Preferencias"),
    "preferences": ("Preferences", "Einstellungen", "Preferencias"),
    "manage-admin-account": ("Manage admin account", "Administratorkonto verwalten", "Gestionar cuenta de administrador"),
    "change-admin-password": ("Change admin password", "Administratorpasswort ändern", "Cambiar contraseña de administrador"),
    "change-admin-name": ("Change admin name", "Administratornamen ändern", "Cambiar nombre de administrador"),
    "delete-admin-account": ("Delete admin account", "Administratorkonto löschen", "Eliminar cuenta de administrador"),
    "manage-tickets": ("Manage tickets", "Tickets verwalten", "Gestionar tickets"),
    "menu": ("Menu", "Menü", "Menú"),
}


def ascii_html(text):
    return html.escape(text).encode("ascii", "xmlcharrefreplace").decode("ascii")


def build(lang, lcid, title, work):
    with open(os.path.join(ROOT, "src", "EvviVan", "HelpMapping%s.cs" % lang), encoding="utf-8") as f:
        table = sorted((int(i), k) for k, i in re.findall(r'\{\s*"([^"]+)",\s*(\d+)\s*\}', f.read()))
    col = list(LANGS).index(lang)
    files = []
    for id, key in table:
        name = "fs_%d.htm" % id
        t = ascii_html(TITLES[key][col])
        with open(os.path.join(work, name), "w", encoding="ascii") as f:
            f.write('<html><head><title>%s</title></head>\n<body><h1><a name="%s">%s</a></h1></body></html>\n'
                    % (t, key, t))
        files.append(name)
    chm = "LicenseManager%s.chm" % lang
    with open(os.path.join(work, "help.hhp"), "w", encoding="ascii") as f:
        f.write("[OPTIONS]\nCompatibility=1.1 or later\nCompiled file=%s\nDefault topic=%s\n"
                "Language=%s\nTitle=%s\n\n[FILES]\n%s\n\n[ALIAS]\n%s\n\n[MAP]\n%s\n"
                % (chm, files[0], lcid, title, "\n".join(files),
                   "\n".join("IDH_%d=fs_%d.htm" % (id, id) for id, _ in table),
                   "\n".join("#define IDH_%d %d" % (id, id) for id, _ in table)))
    # chmcmd 3.2.2 records each context id's page under the project's absolute folder, which no
    # viewer finds in the file; so it compiles with the project as "/" (user+mount namespace, chroot).
    root = ""
    for d in ("usr", "bin", "lib", "lib64"):
        if os.path.islink("/" + d):
            os.symlink(os.readlink("/" + d), os.path.join(work, d))
        elif os.path.isdir("/" + d):
            os.mkdir(os.path.join(work, d))
            root += "mount --rbind /%s %s && " % (d, d)
    subprocess.run(["unshare", "-rm", "sh", "-c", root + "chroot . %s /help.hhp" % os.path.realpath(shutil.which("chmcmd"))],
                   cwd=work, check=True, stdout=subprocess.DEVNULL)
    os.replace(os.path.join(work, chm), os.path.join(OUT, chm))


os.makedirs(OUT, exist_ok=True)
for lang, (lcid, title) in LANGS.items():
    with tempfile.TemporaryDirectory() as work:
        build(lang, lcid, title, work)
print("built in", OUT)
