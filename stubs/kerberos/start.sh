# Stand-in for Windows sign-in, sourced by start.sh: creates the local realm of krb5.conf with a
# user and MSSQLSvc/localhost, starts its KDC and signs the user in. The exported variables must
# reach every process that runs SqlClient.
export KRB5_CONFIG=$PWD/stubs/kerberos/krb5.conf
export KRB5_KDC_PROFILE=$PWD/stubs/kerberos/kdc.conf
export KRB5CCNAME=FILE:/tmp/connectionwebpartsample/krb5/ccache
rm -rf /tmp/connectionwebpartsample/krb5 && mkdir -p /tmp/connectionwebpartsample/krb5
kdb5_util create -s -P "$(head -c 24 /dev/urandom | base64)" > /dev/null
kadmin.local -q "addprinc -randkey MSSQLSvc/localhost" > /dev/null
kadmin.local -q "addprinc -randkey webuser" > /dev/null
kadmin.local -q "ktadd -k /tmp/connectionwebpartsample/krb5/webuser.keytab webuser" > /dev/null
krb5kdc -P /tmp/connectionwebpartsample/krb5kdc.pid
kinit -k -t /tmp/connectionwebpartsample/krb5/webuser.keytab webuser
