#!/usr/bin/env python3
"""Builds src/RLACommon/Help/LicenseManager<LANG>.chm (ENUS, DE, ES, FR), which RLACommon embeds.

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
    "FR": ("0x40c French (France)", "Aide du gestionnaire de licences"),
}

# help key -> titles in ENUS, DE, ES, FR
TITLES = {
    "setup": ("Setup", "Installation", "Instalación", "Installation"),
    "first-steps": ("First steps", "Erste Schritte", "Primeros pasos", "Premiers pas"),
    "create-account": ("Create account", "Konto anlegen", "Crear cuenta", "Créer un compte"),
    "first-login": ("First login", "Erste Anmeldung", "Primer inicio de sesión", "Première connexion"),
    "create-first-group": ("Create the first group", "Erste Gruppe anlegen", "Crear el primer grupo", "Créer le premier groupe"),
    "concepts": ("Concepts", "Konzepte", "Conceptos", "Concepts"),
    "manage-tickets-detail": ("Manage tickets: details", "Tickets verwalten: Details", "Gestionar tickets: detalles", "Gérer les tickets : détails"),
    "user-groups": ("User groups", "Benutzergruppen", "Grupos de usuarios", "Groupes d'utilisateurs"),
    "group-management": ("Group management", "Gruppenverwaltung", "Gestión de grupos", "Gestion des groupes"),
    "add-group": ("Add group", "Gruppe hinzufügen", "Añadir grupo", "Ajouter un groupe"),
    "change-expire-date": ("Change expire date", "Ablaufdatum ändern", "Cambiar fecha de caducidad", "Modifier la date d'expiration"),
    "create-schedule": ("Create schedule", "Zeitplan erstellen", "Crear horario", "Créer un planning"),
    "change-group-password": ("Change group password", "Gruppenpasswort ändern", "Cambiar contraseña del grupo", "Modifier le mot de passe du groupe"),
    "delete-group": ("Delete group", "Gruppe löschen", "Eliminar grupo", "Supprimer un groupe"),
    "user-management": ("User management", "Benutzerverwaltung", "Gestión de usuarios", "Gestion des utilisateurs"),
    "create-user": ("Create user", "Benutzer anlegen", "Crear usuario", "Créer un utilisateur"),
    "lock-user": ("Lock user", "Benutzer sperren", "Bloquear usuario", "Verrouiller un utilisateur"),
    "unlock-user": ("Unlock user", "Benutzer entsperren", "Desbloquear usuario", "Déverrouiller un utilisateur"),
    "user-profiles": ("User profiles", "Benutzerprofile", "Perfiles de usuario", "Profils utilisateur"),
    "manage-user-profiles": ("Manage user profiles", "Benutzerprofile verwalten", "Gestionar perfiles de usuario", "Gérer les profils utilisateur"),
    "group-profile": ("Group profile", "Gruppenprofil", "Perfil de grupo", "Profil de groupe"),
    "communication-with-users": ("Communication with users", "Kommunikation mit Benutzern", "Comunicación con los usuarios", "Communication avec les utilisateurs"),
    "message": ("Message", "Nachricht", "Mensaje", "Message"),
    "chat": ("Chat", "Chat", "Chat", "Chat"),
    "start-user-chat": ("Start user chat", "Chat mit Benutzer starten", "Iniciar chat con usuario", "Démarrer un chat avec un utilisateur"),
    "send-file": ("Send file", "Datei senden", "Enviar archivo", "Envoyer un fichier"),
    "chapter-preferences": ("Chapter: Preferences", "Kapitel: Einstellungen", "Capítulo: Preferencias", "Chapitre : Préférences"),
    "preferences": ("Preferences", "Einstellungen", "Preferencias", "Préférences"),
    "manage-admin-account": ("Manage admin account", "Administratorkonto verwalten", "Gestionar cuenta de administrador", "Gérer le compte administrateur"),
    "change-admin-password": ("Change admin password", "Administratorpasswort ändern", "Cambiar contraseña de administrador", "Modifier le mot de passe de l'administrateur"),
    "change-admin-name": ("Change admin name", "Administratornamen ändern", "Cambiar nombre de administrador", "Modifier le nom de l'administrateur"),
    "delete-admin-account": ("Delete admin account", "Administratorkonto löschen", "Eliminar cuenta de administrador", "Supprimer le compte administrateur"),
    "manage-tickets": ("Manage tickets", "Tickets verwalten", "Gestionar tickets", "Gérer les tickets"),
    "menu": ("Menu", "Menü", "Menú", "Menu"),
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
